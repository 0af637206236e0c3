using System;
using UnityEngine;
using plyCommon;

namespace plyBloxKit
{
    /// <summary>
    /// A named variable: a local variable of a blox, a global one of plyBloxGlobal or a temp one of
    /// an event. It holds one value, in the field that its type names.
    /// </summary>
    [Serializable]
    public class plyVar
    {
        public string name = "";

        /// <summary>
        /// Persistent variables are the ones the Encode methods write when not asked for all.
        /// </summary>
        public bool persist = false;

        public VariableType type = VariableType.Int;

        public bool boolValue;
        public int intValue;
        public float floatValue;
        public string stringValue = "";
        public Vector2 vect2Value;
        public Vector3 vect3Value;
        public Color colorValue = Color.white;
        public Rect rectValue;

        /// <summary>
        /// The value of a GameObject, Component, UnityObject or Blox variable.
        /// </summary>
        public UnityEngine.Object objValue;

        /// <summary>
        /// The value of a SystemObject variable, such as a List. It is not saved.
        /// </summary>
        [NonSerialized]
        public object sysObjValue;

        public object GetValue()
        {
            switch (type)
            {
                case VariableType.Bool: return boolValue;
                case VariableType.Int: return intValue;
                case VariableType.Float: return floatValue;
                case VariableType.String: return stringValue;
                case VariableType.Vector2: return vect2Value;
                case VariableType.Vector3: return vect3Value;
                case VariableType.Color: return colorValue;
                case VariableType.Rect: return rectValue;
                case VariableType.SystemObject: return sysObjValue;
                default: return objValue;
            }
        }

        /// <summary>
        /// The type follows the value. Null keeps the type of a variable that holds an object, and
        /// makes any other variable a SystemObject one.
        /// </summary>
        public void SetValue(object val)
        {
            objValue = null;
            sysObjValue = null;
            if (val is bool) { type = VariableType.Bool; boolValue = (bool)val; }
            else if (val is int) { type = VariableType.Int; intValue = (int)val; }
            else if (val is float) { type = VariableType.Float; floatValue = (float)val; }
            else if (val is string) { type = VariableType.String; stringValue = (string)val; }
            else if (val is Vector2) { type = VariableType.Vector2; vect2Value = (Vector2)val; }
            else if (val is Vector3) { type = VariableType.Vector3; vect3Value = (Vector3)val; }
            else if (val is Color) { type = VariableType.Color; colorValue = (Color)val; }
            else if (val is Rect) { type = VariableType.Rect; rectValue = (Rect)val; }
            else if (val is GameObject) { type = VariableType.GameObject; objValue = (GameObject)val; }
            else if (val is plyBlox) { type = VariableType.Blox; objValue = (plyBlox)val; }
            else if (val is Component) { type = VariableType.Component; objValue = (Component)val; }
            else if (val is UnityEngine.Object) { type = VariableType.UnityObject; objValue = (UnityEngine.Object)val; }
            else if (val != null || type < VariableType.GameObject) { type = VariableType.SystemObject; sysObjValue = val; }
        }

        public plyVar Copy()
        {
            return (plyVar)MemberwiseClone();
        }

        /// <summary>
        /// The value as text; a variable that holds no object gives "".
        /// </summary>
        public override string ToString()
        {
            object v = GetValue();
            if (v is UnityEngine.Object)
            {
                return (UnityEngine.Object)v == null ? "" : v.ToString();
            }
            return v == null ? "" : v.ToString();
        }

        public bool TryGetBool(out bool value) { return plyReflectionUtil.TryGetBool(GetValue(), out value); }
        public bool TryGetInt(out int value) { return plyReflectionUtil.TryGetInt(GetValue(), out value); }
        public bool TryGetFloat(out float value) { return plyReflectionUtil.TryGetFloat(GetValue(), out value); }
        public bool TryGetVector2(out Vector2 value) { return plyReflectionUtil.TryGetVector2(GetValue(), out value); }
        public bool TryGetVector3(out Vector3 value) { return plyReflectionUtil.TryGetVector3(GetValue(), out value); }
        public bool TryGetColor(out Color value) { return plyReflectionUtil.TryGetColor(GetValue(), out value); }
        public bool TryGetRect(out Rect value) { return plyReflectionUtil.TryGetRect(GetValue(), out value); }

        /// <summary>
        /// A GameObject, or the GameObject of a Component.
        /// </summary>
        public bool TryGetGameObject(out GameObject value)
        {
            value = plyBlox.GetGameObjectFrom(GetValue());
            return Found(value);
        }

        public bool TryGetComponent(out Component value)
        {
            value = GetValue() as Component;
            return Found(value);
        }

        public bool TryGetUnityObject(out UnityEngine.Object value)
        {
            value = GetValue() as UnityEngine.Object;
            return Found(value);
        }

        /// <summary>
        /// A plyBlox, or the plyBlox on a GameObject or on a Component's GameObject.
        /// </summary>
        public bool TryGetBlox(out plyBlox value)
        {
            value = plyBlox.GetBloxFrom(GetValue());
            return Found(value);
        }

        /// <summary>
        /// An object getter succeeds when it found its object, and gives null for a variable that
        /// holds an object kind but no object.
        /// </summary>
        bool Found(UnityEngine.Object found)
        {
            return found != null || (type >= VariableType.GameObject && objValue == null && sysObjValue == null);
        }
    }
}
