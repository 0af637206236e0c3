using System;
using System.Collections.Generic;
using UnityEngine;

namespace plyCommon
{
    /// <summary>
    /// The name of a language as chosen in a block's properties.
    /// </summary>
    [Serializable]
    public class LangNameData
    {
        public string name = "";
    }

    /// <summary>
    /// The languages the game knows and the one in use.
    /// </summary>
    public class Languages
    {
        static Languages instance;

        public static Languages Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Languages();
                }
                return instance;
            }
        }

        public List<string> languages = new List<string>() { "English" };

        public string activeLanguage = "English";

        /// <summary>
        /// An unknown name is refused with an error, and the active language stays.
        /// </summary>
        public bool SetActiveLanguage(string name)
        {
            if (!languages.Contains(name))
            {
                Debug.LogError("The language is not known: " + name);
                return false;
            }
            activeLanguage = name;
            return true;
        }
    }
}
