using System;
using System.Collections.Generic;
using plyBloxKit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace plyBloxKit.Tests
{
    /// <summary>
    /// Does Unity's part for a test, beside the editor's save in example/Editor.cs: puts the states
    /// on a plyBlox of an inactive GameObject and steps frames. It records what is logged and
    /// destroys what it made when disposed.
    /// </summary>
    public sealed class Scene : IDisposable
    {
        readonly List<GameObject> made = new List<GameObject>();

        public readonly List<string> Log = new List<string>();

        public Scene()
        {
            Application.logMessageReceived += Record;
        }

        void Record(string message, string stackTrace, LogType type)
        {
            Log.Add(type + ": " + message);
        }

        public bool Logged(string part)
        {
            return Log.Exists(line => line.Contains(part));
        }

        public void Dispose()
        {
            foreach (GameObject go in made) UnityEngine.Object.Destroy(go);
            Engine.StepFrame();
            Application.logMessageReceived -= Record;
        }

        /// <summary>
        /// A GameObject that is switched off, so that its components wake when it is activated.
        /// </summary>
        public GameObject Object(string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            foreach (Type t in components) go.AddComponent(t);
            made.Add(go);
            return go;
        }

        public plyBlox Blox(string name, params plyState[] states)
        {
            return Blox(Object(name), states);
        }

        public plyBlox Blox(GameObject go, params plyState[] states)
        {
            plyBlox blox = go.AddComponent<plyBlox>();
            blox.states.AddRange(states);
            return blox;
        }

        /// <summary>
        /// Activates the blox's GameObject, which loads it (Awake), then steps the frames.
        /// </summary>
        public plyBlox Run(plyBlox blox, int frames)
        {
            blox.gameObject.SetActive(true);
            Frames(frames);
            return blox;
        }

        public static plyVar Var(string name, object value, bool persist = false)
        {
            plyVar v = new plyVar { name = name, persist = persist };
            v.SetValue(value);
            return v;
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.StepFrame();
        }

        // A Debug block runs the value block in its field, as a chain uses a value.
        public static Debug_plyBlock Show(plyValue_Block value) { return new Debug_plyBlock { val = value }; }

        public static Debug_plyBlock Say(string text) { return Show(Text(text)); }

        public static String_Value Text(string text) { return new String_Value { value = text }; }

        public static GetLocalVar_asSystemObject_plyBlock Local(string varName) { return new GetLocalVar_asSystemObject_plyBlock { varName = varName }; }

        /// <summary>
        /// The loaded block of that type in the blox's current state (the n-th one of the type).
        /// </summary>
        public static T Block<T>(plyBlox blox, int n = 0) where T : plyBlock
        {
            foreach (plyEvent ev in blox.CurrentState.Events(blox))
            {
                foreach (plyBlock block in ev.blocks)
                {
                    if (block.GetType() == typeof(T) && n-- == 0) return (T)block;
                }
            }
            return null;
        }
    }
}
