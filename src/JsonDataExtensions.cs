/*
 * Reads LitJson values whose JSON kind can differ from one server response to another, turning
 * string, int, long, double or boolean forms into the type the caller asks for. ValueAsBoolean
 * reuses ValueAsInt for integer values, and ValueAsArray gives callers a list they can loop over
 * even when the value is not an array.
 */
using System.Collections.Generic;
using LitJson;

namespace dorronor
{
    /// <summary>
    /// JsonData取值（服务器的值可能是字符串或数字，按需要的类型转换）
    /// </summary>
    public static class JsonDataExtensions
    {
        /// <summary>
        /// A null node gives null. A string node is returned as it is, and any other kind goes
        /// through ToString.
        /// </summary>
        public static string ValueAsString(this JsonData jd)
        {
            if (jd == null)
            {
                return null;
            }
            if (jd.IsString)
            {
                return (string)jd;
            }
            return jd.ToString();
        }

        public static int ValueAsInt(this JsonData jd)
        {
            if (jd.IsInt)
            {
                return (int)jd;
            }
            if (jd.IsLong)
            {
                return (int)(long)jd;
            }
            if (jd.IsDouble)
            {
                // The cast truncates toward zero, so 3.9 gives 3 and -2.5 gives -2.
                return (int)(double)jd;
            }
            if (jd.IsBoolean)
            {
                return (bool)jd ? 1 : 0;
            }
            // Any other kind is read as a string and parsed with int.Parse, so "12" gives 12.
            return int.Parse((string)jd);
        }

        public static double ValueAsDouble(this JsonData jd)
        {
            if (jd.IsDouble)
            {
                return (double)jd;
            }
            if (jd.IsInt)
            {
                return (int)jd;
            }
            if (jd.IsLong)
            {
                return (long)jd;
            }
            // The invariant culture makes "1.5" read as 1.5 whatever the device's locale is.
            return double.Parse((string)jd, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool ValueAsBoolean(this JsonData jd)
        {
            if (jd.IsBoolean)
            {
                return (bool)jd;
            }
            if (jd.IsInt || jd.IsLong)
            {
                return jd.ValueAsInt() != 0;
            }
            string s = (string)jd;
            // "1" gives true, and so does "true" in any letter case, such as "TRUE". Any other
            // string, "0" or "yes" among them, gives false.
            return s == "1" || s.ToLower() == "true";
        }

        /// <summary>
        /// 数组元素（非数组返回空列表）
        /// </summary>
        public static IList<JsonData> ValueAsArray(this JsonData jd)
        {
            List<JsonData> list = new List<JsonData>();
            // A null or non-array node gives an empty list, so callers can loop over the result
            // without checking.
            if (jd != null && jd.IsArray)
            {
                for (int i = 0; i < jd.Count; i++)
                {
                    list.Add(jd[i]);
                }
            }
            return list;
        }
    }
}
