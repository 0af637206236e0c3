using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace plyCommon
{
    /// <summary>
    /// Type lookup by name, and the one set of conversion rules that variables, metaData and the
    /// conversion blocks share: a value converts when it is of the type, or of a kind listed on
    /// the method.
    /// </summary>
    public static class plyReflectionUtil
    {
        /// <summary>
        /// A type by full name, such as "plyBloxKit.Bool_Value", or by short name, such as
        /// "Animator", where a Unity object type comes before any other of that name.
        /// </summary>
        public static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Type found = Type.GetType(name);
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; found == null && i < assemblies.Length; i++)
            {
                found = assemblies[i].GetType(name);
            }
            if (found != null)
            {
                return found;
            }
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type t in LoadableTypes(assembly))
                {
                    if (t.Name != name) continue;
                    if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return t;
                    if (found == null) found = t;
                }
            }
            return found;
        }

        static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }

        public static FieldInfo[] GetPublicFields(Type t)
        {
            return t.GetFields(BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// Also from an int or float (not zero is true) and from "true" or "false".
        /// </summary>
        public static bool TryGetBool(object o, out bool value)
        {
            value = false;
            if (o is bool) value = (bool)o;
            else if (o is int) value = (int)o != 0;
            else if (o is float) value = (float)o != 0f;
            else if (o is string) return bool.TryParse((string)o, out value);
            else return false;
            return true;
        }

        /// <summary>
        /// Also from a float (the fraction is dropped), a bool (1 or 0) and an integer string.
        /// </summary>
        public static bool TryGetInt(object o, out int value)
        {
            value = 0;
            if (o is int) value = (int)o;
            else if (o is float) value = (int)(float)o;
            else if (o is bool) value = (bool)o ? 1 : 0;
            else if (o is string) return int.TryParse((string)o, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            else return false;
            return true;
        }

        /// <summary>
        /// Also from an int, a bool (1 or 0) and a number string such as "1.5".
        /// </summary>
        public static bool TryGetFloat(object o, out float value)
        {
            value = 0f;
            if (o is float) value = (float)o;
            else if (o is int) value = (int)o;
            else if (o is bool) value = (bool)o ? 1f : 0f;
            else if (o is string) return float.TryParse((string)o, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            else return false;
            return true;
        }

        /// <summary>
        /// Also from a Vector3, dropping z.
        /// </summary>
        public static bool TryGetVector2(object o, out Vector2 value)
        {
            value = Vector2.zero;
            if (o is Vector2) value = (Vector2)o;
            else if (o is Vector3) value = new Vector2(((Vector3)o).x, ((Vector3)o).y);
            else return false;
            return true;
        }

        /// <summary>
        /// Also from a Vector2, with z 0.
        /// </summary>
        public static bool TryGetVector3(object o, out Vector3 value)
        {
            value = Vector3.zero;
            if (o is Vector3) value = (Vector3)o;
            else if (o is Vector2) value = new Vector3(((Vector2)o).x, ((Vector2)o).y, 0f);
            else return false;
            return true;
        }

        public static bool TryGetColor(object o, out Color value)
        {
            value = Color.black;
            if (!(o is Color)) return false;
            value = (Color)o;
            return true;
        }

        public static bool TryGetRect(object o, out Rect value)
        {
            value = Rect.zero;
            if (!(o is Rect)) return false;
            value = (Rect)o;
            return true;
        }
    }
}
