using System.Reflection;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Copies state between objects by reflection.
    /// </summary>
    public static class Reflection
    {
        /// <summary>
        /// Sets every public property of target that source's type can read and target's type can
        /// write to the value it has on source.
        /// </summary>
        public static void CopyProperties(object source, object target)
        {
            foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                PropertyInfo targetProperty = target.GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                if (targetProperty == null || !targetProperty.CanWrite || targetProperty.GetSetMethod() == null
                    || !targetProperty.PropertyType.IsAssignableFrom(property.PropertyType))
                {
                    continue;
                }
                targetProperty.SetValue(target, property.GetValue(source, null), null);
            }
        }
    }
}
