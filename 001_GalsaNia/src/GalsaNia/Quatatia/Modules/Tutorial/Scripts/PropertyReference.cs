using System;
using System.Reflection;

namespace GalsaNia.Quatatia.Modules.Tutorial.Scripts
{
    /// <summary>
    /// Names a property (or field) of an object set in the editor, and reads its current value.
    /// </summary>
    [Serializable]
    public class PropertyReference
    {
        public UnityEngine.Object Target;
        public string Property;

        /// <summary>
        /// Null when no target is set or the target has no such member.
        /// </summary>
        public object Get()
        {
            if (Target == null || string.IsNullOrEmpty(Property))
            {
                return null;
            }
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var property = Target.GetType().GetProperty(Property, flags);
            if (property != null)
            {
                return property.GetValue(Target, null);
            }
            var field = Target.GetType().GetField(Property, flags);
            return field != null ? field.GetValue(Target) : null;
        }
    }
}
