using System;

namespace plyBloxKit
{
    /// <summary>
    /// The name of an animation clip as entered in a block's properties. It is saved with the
    /// block as a custom object.
    /// </summary>
    [Serializable]
    public class AniClipNameData
    {
        public string name = "";

        /// <summary>
        /// An empty name means none was entered, and the block reads the name from its String
        /// block instead.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(name);
        }
    }
}
