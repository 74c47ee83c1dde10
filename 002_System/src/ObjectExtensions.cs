/*
 * Miscellaneous extensions: a numeric time converted to local time, clearing empty string
 * properties to null, an inclusive range test, conversion to a nullable value type, and creating
 * an instance of the type recorded in a ProviderType.
 */
using System.ComponentModel;
using System.Data;
namespace System
{
    /// <summary>
    /// ObjectExtensions
    /// </summary>
    public static class ObjectExtensions
    {
        #region time

        /// <summary>
        /// 將UTC Ticks 轉成 Local Time
        /// </summary>
        /// <param name="utcTicks">UTC Ticks</param>
        public static DateTime ToLocalTime(this long utcTicks)
        {
            // The input is multiplied by TicksPerMillisecond, so it is read as a count of
            // milliseconds. The resulting DateTime has unspecified kind, which ToLocalTime treats
            // as UTC.
            return new DateTime(utcTicks * TimeSpan.TicksPerMillisecond).AddYears(1911).ToLocalTime();
        }


        #endregion

        #region EmptyToNull

        /// <summary>
        /// 把空字串轉成null
        /// </summary>
        /// <param name="entity">欄位值會以字串為單位</param>
        public static void EmptyToNull(this object entity)
        {
            var properties = TypeDescriptor.GetProperties(entity);
            foreach (PropertyDescriptor propertie in properties)
            {
                // Only string properties that hold exactly "" change; null and whitespace values
                // are left as they are.
                if (propertie.PropertyType == typeof(string) && string.Empty.Equals(propertie.GetValue(entity)))
                {
                    propertie.SetValue(entity, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// 判斷該數值是否落在指定的區間內
        /// </summary>
        /// <param name="source">int</param>
        /// <param name="start">最小值</param>
        /// <param name="end">最大值</param>
        /// <returns>真或假，是否落在指定的區間內</returns>
        public static bool Between(this int source, int start, int end)
        {
            // Inclusive at both ends, so 5.Between(1, 5) is true; a start greater than end always
            // gives false.
            return source >= start && source <= end;
        }

        /// <summary>
        /// 轉成 Nullable(T)
        /// </summary>
        /// <typeparam name="T">ValueType</typeparam>
        /// <param name="source">來源</param>
        /// <returns>Nullable(T)，若無法<see cref="Convert"/>則為null</returns>
        public static T? ToNullable<T>(this object source) where T : struct
        {
            if (source == null || source is DBNull)
                return null;
            // Any other value goes through Convert.ChangeType, so for example "12" becomes 12 for
            // int.
            return (T)Convert.ChangeType(source, typeof(T));
        }


        public static T Create<T>(this ProviderType source)
        {
            if (source.Type == null)
                throw new ArgumentNullException("Type");

            // Needs a public parameterless constructor. A created object that is not a T raises
            // TypeLoadException naming both types.
            var instance = Activator.CreateInstance(source.Type);
            if (!(instance is T))
            { throw new TypeLoadException("型別{0}，非實作{1}".FormatWith(source.Type.FullName, typeof(T).FullName)); }
            return (T)instance;
        }


    }
}
