/*
 * Lists an enum's member names, or its names mapped to int values, skipping any member named none
 * in any letter case. GetFields without flags returns public fields, and IsSpecialName drops the
 * value__ instance field that every enum carries.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace System
{
    public static class EnumHelper
    {
        public static string[] ToArray<T>()
        {
            return ToArray(typeof(T));
        }

        public static string[] ToArray(Type type)
        {
            var fields = type.GetFields();
            var list = new List<string>();
            foreach (FieldInfo field in fields)
            {
                if (field.IsSpecialName || string.Equals(field.Name, "none", StringComparison.CurrentCultureIgnoreCase)) { continue; }

                list.Add(field.Name);
            }

            return list.ToArray();
        }

        public static Dictionary<string, int> ToDictionary(Type type)
        {
            var fields = type.GetFields();
            var dic = new Dictionary<string, int>();
            foreach (FieldInfo field in fields)
            {
                if (field.IsSpecialName || string.Equals(field.Name, "none", StringComparison.CurrentCultureIgnoreCase)) { continue; }

                // The raw constant is unboxed straight to int, so this works only for enums whose
                // underlying type is int.
                dic.Add(field.Name, (int)field.GetRawConstantValue());
            }

            return dic;
        }

        public static Dictionary<string, int> ToDictionary<T>()
        {
            return ToDictionary(typeof(T));
        }
    }
}
