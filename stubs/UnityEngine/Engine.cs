// Stand-in for the Unity engine: its player loop. Not Unity itself; it calls the messages Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable and OnDestroy by reflection, runs
// coroutines started by Start, carries out Destroy, and clones GameObjects for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class Coroutine
        {
            public Behaviour owner;
            public IEnumerator routine;
            public int resumeFrame;
        }

        class PendingDestroy
        {
            public Object target;
            public double due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static double now;
        static int frame;

        /// <summary>
        /// The one entry that is not Unity's: runs one frame of deltaTime seconds. Start (once, before
        /// a behaviour's first Update), FixedUpdate, Update, waiting coroutines, LateUpdate, then the
        /// Destroys that are due.
        /// </summary>
        public static void StepFrame(float deltaTime = 0.02f)
        {
            Time.deltaTime = deltaTime;
            now += deltaTime;
            frame++;
            List<Behaviour> running = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy) running.AddRange(go.components.FindAll(c => c is Behaviour).ConvertAll(c => (Behaviour)c));
            }
            foreach (Behaviour b in running)
            {
                if (b.started || !IsRunning(b)) continue;
                b.started = true;
                IEnumerator routine = Send(b, "Start") as IEnumerator;
                if (routine != null && Step(routine)) coroutines.Add(new Coroutine { owner = b, routine = routine, resumeFrame = frame + 1 });
            }
            // FixedUpdate runs exactly once per frame whatever deltaTime is, while Unity runs it
            // as many times as the fixed timestep fits into the frame, possibly none.
            Send(running, "FixedUpdate");
            Send(running, "Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.resumeFrame > frame) continue;
                // Every yield waits exactly one frame whatever value is yielded, so a wait of some
                // seconds or a nested routine is not honoured as it is in Unity.
                co.resumeFrame = frame + 1;
                if (!Step(co.routine)) coroutines.Remove(co);
            }
            Send(running, "LateUpdate");
            for (PendingDestroy d = destroys.Find(Due); d != null; d = destroys.Find(Due))
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
        }

        /// <summary>As in Unity, a coroutine that throws is logged and ends there.</summary>
        static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Application.Send(e, LogType.Exception);
                return false;
            }
        }

        static bool Due(PendingDestroy d) { return d.due <= now + 1e-6; }

        static bool IsRunning(Behaviour b) { return b != null && b.enabled && b.gameObject.activeInHierarchy; }

        static void Send(List<Behaviour> running, string message)
        {
            foreach (Behaviour b in running)
            {
                if (IsRunning(b)) Send(b, message);
            }
        }

        /// <summary>Calls the named message on the behaviour, public or not, as Unity does.</summary>
        static object Send(Behaviour b, string message)
        {
            MethodInfo method;
            string key = b.GetType().AssemblyQualifiedName + ":" + message;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = b.GetType(); method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            try
            {
                return method == null ? null : method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in one message is logged and the loop goes on.
                Application.Send(e.InnerException, LogType.Exception);
                return null;
            }
        }

        internal static Component Attach(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            return c;
        }

        /// <summary>Awake once, then OnEnable, for a behaviour whose object is active.</summary>
        internal static void Wake(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || !b.gameObject.activeInHierarchy) return;
            if (!b.awake)
            {
                b.awake = true;
                Send(b, "Awake");
            }
            if (IsRunning(b) && !b.enableSent)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awake || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.enableSent)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
            else if (!b.enabled)
            {
                SendDisable(b);
            }
        }

        /// <summary>OnDisable, once, for a behaviour that was sent OnEnable.</summary>
        static void SendDisable(Behaviour b)
        {
            if (!b.enableSent) return;
            b.enableSent = false;
            Send(b, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null) continue;
                if (go.activeInHierarchy)
                {
                    Wake(b);
                }
                else
                {
                    // Unity stops the coroutines of an object that is switched off.
                    coroutines.RemoveAll(co => co.owner == b);
                    SendDisable(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active) ActivationChanged(child.gameObject);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null) destroys.Add(new PendingDestroy { target = obj, due = now + t });
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.transform.parent = null;
                objects.Remove(go);
            }
            else if (component != null)
            {
                Behaviour b = component as Behaviour;
                if (b != null)
                {
                    coroutines.RemoveAll(co => co.owner == b);
                    SendDisable(b);
                    if (b.awake) Send(b, "OnDestroy");
                }
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// Copies a GameObject, its components and its children. As Unity's serializer does, the
        /// copy takes public and [SerializeField] fields, copies lists, arrays and [Serializable]
        /// classes deeply, turns a null list or array into an empty one and shares Unity objects.
        /// </summary>
        internal static GameObject Clone(GameObject original, string name, Transform parent, Vector3 position, Quaternion rotation)
        {
            GameObject go = new GameObject(name);
            go.active = false;
            go.transform.parent = parent;
            go.transform.position = position;
            go.transform.rotation = rotation;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component copy = Attach(go, c.GetType());
                CopyFields(c, copy);
                if (c is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
            }
            foreach (Transform child in original.transform.children)
            {
                // Children keep their original positions, so they do not move with a root placed
                // elsewhere as they would in Unity.
                Clone(child.gameObject, child.name, go.transform, child.position, child.rotation);
            }
            go.active = original.active;
            if (parent == null && go.activeInHierarchy) ActivationChanged(go);
            return go;
        }

        static void CopyFields(object from, object to)
        {
            for (Type t = from.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), f.FieldType));
                }
            }
        }

        static object CloneValue(object value, Type declared)
        {
            if (value == null)
            {
                if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
                return typeof(IList).IsAssignableFrom(declared) && !declared.IsAbstract ? Activator.CreateInstance(declared) : null;
            }
            Type t = value.GetType();
            // References to Unity objects still point at the original, even at its own components
            // or children, which Unity's Instantiate remaps to the copy.
            if (value is Object || value is string || t.IsValueType) return value;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), t.GetElementType()), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CloneValue(item, typeof(object)));
                return copy;
            }
            if (!t.IsSerializable) return value;
            object clone = Activator.CreateInstance(t, true);
            CopyFields(value, clone);
            return clone;
        }
    }
}
