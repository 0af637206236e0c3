using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace plyCommon
{
    /// <summary>
    /// A public property or field reached from a target object by a dot path, such as
    /// "Transform.position". On a GameObject or Component a segment may also name a component
    /// type, which is then looked up on the GameObject.
    /// </summary>
    [Serializable]
    public class ObjectPropertyData
    {
        public string propertyPath = "";

        /// <summary>
        /// Whether the path is read (Get Property Value) or written (Set Property Value); the
        /// editor lists readable or writable members by it.
        /// </summary>
        public bool forGetting = true;

        /// <summary>
        /// With cache, the member or component type found for each segment, kept for later runs.
        /// </summary>
        [NonSerialized]
        object[] steps;

        public ObjectPropertyData()
        {
        }

        public ObjectPropertyData(bool forGetting)
        {
            this.forGetting = forGetting;
        }

        /// <summary>
        /// Reads the value at the path. False, with value unchanged, when a segment is missing.
        /// </summary>
        public bool GetValue(ref object value, object target, bool cache)
        {
            try
            {
                object owner, result;
                if (!Walk(target, cache, out owner) || !TryStep(owner, Segments().Length - 1, cache, out result))
                {
                    return false;
                }
                value = result;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the value at the path, converting a number to the member's number type. False
        /// when a segment is missing or the member can't take the value.
        /// </summary>
        public bool SetValue(object value, object target, bool cache)
        {
            try
            {
                object owner;
                if (!Walk(target, cache, out owner))
                {
                    return false;
                }
                MemberInfo member = Member(owner, Segments().Length - 1, cache) as MemberInfo;
                FieldInfo field = member as FieldInfo;
                PropertyInfo property = member as PropertyInfo;
                if (member is Type || (field == null && (property == null || !property.CanWrite)))
                {
                    return false;
                }
                Type type = field != null ? field.FieldType : property.PropertyType;
                if (value is IConvertible && !(value is string) && type.IsPrimitive)
                {
                    value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                if (field != null) field.SetValue(owner, value);
                else property.SetValue(owner, value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        string[] Segments()
        {
            return propertyPath.Split('.');
        }

        /// <summary>
        /// Follows every segment but the last, giving the object that holds the last one.
        /// </summary>
        bool Walk(object target, bool cache, out object owner)
        {
            owner = target;
            int last = Segments().Length - 1;
            for (int i = 0; i < last; i++)
            {
                if (!TryStep(owner, i, cache, out owner) || owner == null)
                {
                    return false;
                }
            }
            return owner != null && !string.IsNullOrEmpty(propertyPath);
        }

        bool TryStep(object from, int index, bool cache, out object result)
        {
            result = null;
            object step = Member(from, index, cache);
            Type componentType = step as Type;
            PropertyInfo property = step as PropertyInfo;
            FieldInfo field = step as FieldInfo;
            if (componentType != null)
            {
                GameObject go = from as GameObject ?? ((Component)from).gameObject;
                Component c = go.GetComponent(componentType);
                result = c;
                return c != null;
            }
            if (property != null && property.CanRead)
            {
                result = property.GetValue(from);
                return true;
            }
            if (field != null)
            {
                result = field.GetValue(from);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The public member of that name, else on a GameObject or Component the component type of
        /// that name; null when there is neither.
        /// </summary>
        object Member(object from, int index, bool cache)
        {
            if (cache && steps != null && steps[index] != null)
            {
                return steps[index];
            }
            string segment = Segments()[index];
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            object step = (MemberInfo)from.GetType().GetProperty(segment, flags) ?? from.GetType().GetField(segment, flags);
            if (step == null && (from is GameObject || from is Component))
            {
                Type t = plyReflectionUtil.FindType(segment);
                step = t != null && typeof(Component).IsAssignableFrom(t) ? t : null;
            }
            if (cache)
            {
                if (steps == null) steps = new object[Segments().Length];
                steps[index] = step;
            }
            return step;
        }
    }
}
