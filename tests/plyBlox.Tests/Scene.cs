using System;
using System.Collections.Generic;
using System.Reflection;
using plyBloxKit;
using plyCommon;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace plyBloxKit.Tests
{
    /// <summary>
    /// Does the editor's and Unity's part for a test: saves blocks into states with
    /// plyBloxData.Serialize, puts the states on a plyBlox of an inactive GameObject, and steps
    /// frames. It records what is logged and destroys what it made when disposed.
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

        /// <summary>
        /// An event whose name and ident are the same, with the blocks chained in order.
        /// </summary>
        public static plyEvent Event(string name, params plyBlock[] chain)
        {
            plyEvent ev = new plyEvent();
            ev.name = name;
            ev.uniqueIdent = name;
            ev.firstBlock = Link(chain, null);
            foreach (plyBlock block in chain) Collect(ev.blocks, block);
            return ev;
        }

        /// <summary>
        /// Chains the blocks as the children of the container.
        /// </summary>
        public static T Children<T>(T container, params plyBlock[] children) where T : plyBlock
        {
            container.child = Link(children, container);
            return container;
        }

        static plyBlock Link(plyBlock[] chain, plyBlock owner)
        {
            for (int i = 0; i < chain.Length; i++)
            {
                chain[i].owner = owner;
                if (i > 0) chain[i].prev = chain[i - 1];
                if (i + 1 < chain.Length) chain[i].next = chain[i + 1];
            }
            return chain.Length > 0 ? chain[0] : null;
        }

        /// <summary>
        /// The event's block list holds every block: the chain, children and the blocks in fields.
        /// </summary>
        static void Collect(List<plyBlock> blocks, plyBlock block)
        {
            if (block == null || blocks.Contains(block)) return;
            blocks.Add(block);
            for (plyBlock c = block.child; c != null; c = c.next) Collect(blocks, c);
            foreach (FieldInfo f in Fields(block.GetType()).Keys)
            {
                object value = f.GetValue(block);
                if (value is plyBlock) Collect(blocks, (plyBlock)value);
                if (value is plyBlock[]) foreach (plyBlock b in (plyBlock[])value) Collect(blocks, b);
            }
        }

        /// <summary>
        /// Saves the events into a new state, handing in each block type's attribute data.
        /// </summary>
        public static plyState State(string name, params plyEvent[] events)
        {
            Dictionary<Type, plyBloxData.BlockTypeData> types = new Dictionary<Type, plyBloxData.BlockTypeData>();
            foreach (plyEvent ev in events)
            {
                foreach (plyBlock block in ev.blocks)
                {
                    Type t = block.GetType();
                    if (types.ContainsKey(t)) continue;
                    plyBloxData.BlockTypeData data = new plyBloxData.BlockTypeData();
                    data.type = t;
                    data.nfo = t.GetCustomAttribute<plyBlockAttribute>(false);
                    data.fields = Fields(t);
                    types.Add(t, data);
                }
            }
            plyState state = new plyState();
            state.name = name;
            state.data.Serialize(new List<plyEvent>(events), types);
            return state;
        }

        static Dictionary<FieldInfo, plyBlockFieldAttribute> Fields(Type t)
        {
            Dictionary<FieldInfo, plyBlockFieldAttribute> fields = new Dictionary<FieldInfo, plyBlockFieldAttribute>();
            foreach (FieldInfo f in plyReflectionUtil.GetPublicFields(t))
            {
                plyBlockFieldAttribute attr = f.GetCustomAttribute<plyBlockFieldAttribute>();
                if (attr != null) fields.Add(f, attr);
            }
            return fields;
        }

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
