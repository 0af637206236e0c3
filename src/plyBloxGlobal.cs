using System.Collections.Generic;
using UnityEngine;

namespace plyBloxKit
{
    /// <summary>
    /// Holds the global variables that every blox shares. There is one, made on first use and kept
    /// across scene loads.
    /// </summary>
    [AddComponentMenu("plyGame/plyBloxGlobal")]
    public class plyBloxGlobal : MonoBehaviour
    {
        static plyBloxGlobal instance;

        [HideInInspector]
        public List<plyVar> vars = new List<plyVar>(0);

        /// <summary>
        /// The existing instance; else one made from the prefab when given, or on a new GameObject.
        /// </summary>
        public static plyBloxGlobal GetInstance(GameObject prefab)
        {
            if (instance == null)
            {
                GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("plyBloxGlobal");
                instance = go.GetComponent<plyBloxGlobal>();
                if (instance == null)
                {
                    instance = go.AddComponent<plyBloxGlobal>();
                }
                DontDestroyOnLoad(go);
            }
            return instance;
        }

        public bool VariableDefined(string name)
        {
            return GetVariable(name) != null;
        }

        public plyVar GetVariable(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return vars.Find(v => v.name == name);
        }

        public object GetVarValue(string name)
        {
            plyVar v = GetVariable(name);
            return v == null ? null : v.GetValue();
        }

        /// <summary>
        /// Sets the named variable, adding it as non-persistent when missing.
        /// </summary>
        public plyVar SetVarValue(string name, object val)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            plyVar v = GetVariable(name);
            if (v == null)
            {
                v = new plyVar();
                v.name = name;
                vars.Add(v);
            }
            v.SetValue(val);
            return v;
        }

        public string EncodeVariables(bool includeNotPersistVariables)
        {
            return plyBlox.EncodeVariables(vars, includeNotPersistVariables);
        }

        public void DecodeVariables(string data_s)
        {
            if (string.IsNullOrEmpty(data_s))
            {
                return;
            }
            foreach (plyVar v in plyBlox.DecodeVariables(data_s))
            {
                SetVarValue(v.name, v.GetValue());
            }
        }
    }
}
