using System;
using System.Collections.Generic;

namespace plyBloxKit
{
    /// <summary>
    /// A named value that a game object of the game's own carries. It keeps its value, and
    /// converts it, the way a plyVar does.
    /// </summary>
    [Serializable]
    public class plyMetaData : plyVar
    {
        public VariableType dataType
        {
            get
            {
                return type;
            }
        }
    }

    /// <summary>
    /// Implemented by the game's own objects that carry metaData, so that the metaData blocks can
    /// read it from them.
    /// </summary>
    public interface plyMetaDataInterface
    {
        /// <summary>
        /// The named entry, or null when there is none.
        /// </summary>
        plyMetaData GetMetaData(string name);

        /// <summary>
        /// Every entry by name.
        /// </summary>
        Dictionary<string, plyMetaData> AllMetaData();
    }
}
