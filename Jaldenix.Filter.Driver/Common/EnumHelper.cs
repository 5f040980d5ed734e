using System;
using System.Collections.Generic;
using System.Linq;

namespace Jaldenix.Filter.Common
{
    public static class EnumHelper
    {
        /// <summary>
        /// Every value of the enum, in ascending order of its bits.
        /// </summary>
        public static List<T> GetEnumList<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }

        /// <summary>
        /// The attribute of the given type on the enum field of the value, or null.
        /// </summary>
        public static TAttribute GetAttribute<TEnum, TAttribute>(this TEnum value) where TAttribute : Attribute
        {
            var field = typeof(TEnum).GetField(value.ToString());
            return field == null ? null : (TAttribute)Attribute.GetCustomAttribute(field, typeof(TAttribute));
        }
    }
}
