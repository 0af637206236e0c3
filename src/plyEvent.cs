using System;
using System.Collections.Generic;

namespace plyBloxKit
{
    /// <summary>
    /// An event of a state: the chain of blocks from firstBlock that runs when the event fires.
    /// uniqueIdent tells the blox when to fire it, such as "On Update". An event type that is
    /// fired by a plyEventHandler names that handler through HandlerType.
    /// </summary>
    public class plyEvent
    {
        public string name = "";
        public string uniqueIdent = "";
        public bool active = true;
        public plyBlock firstBlock;

        /// <summary>
        /// Every block of the event, the ones in block fields included.
        /// </summary>
        public List<plyBlock> blocks = new List<plyBlock>(0);

        Dictionary<string, plyVar> tempVars = new Dictionary<string, plyVar>(0);

        readonly plyBlock chain = new plyBlock();

        /// <summary>
        /// The plyEventHandler type that fires this event, or null when the blox fires it itself.
        /// </summary>
        public virtual Type HandlerType()
        {
            return null;
        }

        public BlockReturn Run()
        {
            // The chain runs as the children of a bare block, so plyBlock.RunChildren's rules apply
            // to it unchanged.
            chain.child = firstBlock;
            return chain.RunChildren();
        }

        public plyVar GetTempVariable(string name)
        {
            plyVar temp = null;
            if (string.IsNullOrEmpty(name) || !tempVars.TryGetValue(name, out temp))
            {
                return null;
            }
            return temp;
        }

        /// <summary>
        /// Sets a temp variable, adding it when missing, for the blocks of this event to read.
        /// </summary>
        public plyVar SetTempVarValue(string name, object val)
        {
            plyVar temp = GetTempVariable(name);
            if (temp == null)
            {
                temp = new plyVar();
                temp.name = name;
                tempVars.Add(name, temp);
            }
            temp.SetValue(val);
            return temp;
        }
    }
}
