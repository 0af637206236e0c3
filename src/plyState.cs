using System;
using System.Collections.Generic;

namespace plyBloxKit
{
    /// <summary>
    /// A state of a blox: its events and their blocks, saved in a plyBloxData and loaded into
    /// events and blocks when the blox starts.
    /// </summary>
    [Serializable]
    public class plyState
    {
        public string name = "";

        public plyBloxData data = new plyBloxData();

        [NonSerialized]
        List<plyEvent> events;

        public void Deserialize(plyBlox blox, bool runtime)
        {
            events = data.Deserialize(this, blox, runtime);
        }

        /// <summary>
        /// The events loaded by Deserialize.
        /// </summary>
        public List<plyEvent> Events(plyBlox blox)
        {
            return events;
        }

        /// <summary>
        /// Called once the state is loaded. Events switched off in the editor are dropped, so the
        /// blox neither lists nor runs them.
        /// </summary>
        public void Created()
        {
            events.RemoveAll(e => !e.active);
        }

        /// <summary>
        /// Initialises each active block that is still valid after Created.
        /// </summary>
        public void Initialise()
        {
            for (int i = 0; i < events.Count; i++)
            {
                for (int b = 0; b < events[i].blocks.Count; b++)
                {
                    plyBlock block = events[i].blocks[b];
                    if (block.active && block.blockIsValid)
                    {
                        block.Initialise();
                    }
                }
            }
        }

        /// <summary>
        /// A copy with its own saved data and no loaded events.
        /// </summary>
        public plyState Copy()
        {
            plyState s = new plyState();
            s.name = name;
            s.data = data.Copy();
            return s;
        }
    }
}
