/*
 * Converts raw database values into typed values. Most getters treat null and DBNull as missing,
 * turn the value into text with ToString and parse it back with the matching TryParse, returning
 * null when parsing fails. GetUInt16 and GetString return 0 and an empty string instead of null.
 * GetBinary casts without parsing.
 */
using System;

namespace UpdateImg
{
    public class DbValue
    {
        public static short? GetInt16(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                short n;
                // Out-of-range values fail to parse rather than wrapping, so 40000 yields null.
                if (short.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the other numeric getters, this returns 0 for null, DBNull and unparsable input,
        /// so a stored 0 and a missing value look the same.
        /// </summary>
        public static UInt16 GetUInt16(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                UInt16 n;
                if (UInt16.TryParse(obj.ToString(), out n)) return n;
                else return 0;
            }
            else
            {
                return 0;
            }
        }

        public static int? GetInt(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                int n;
                // Integer parsing accepts no decimal point. A decimal value 5.0, whose text is
                // "5.0", therefore yields null rather than 5.
                if (int.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static UInt32? GetUInt(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                UInt32 n;
                // A negative value such as -1 fails to parse and yields null.
                if (UInt32.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static UInt64? GetULong(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                UInt64 n;
                if (UInt64.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static byte? GetByte(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                byte n;
                // GetByte(300) yields null because 300 exceeds the byte range.
                if (byte.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static sbyte? GetSByte(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                sbyte n;
                if (sbyte.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static long? GetLong(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                long n;
                if (long.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static decimal? GetDecimal(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                decimal n;
                // ToString and TryParse both use the current culture, so the text round-trips
                // within one culture.
                if (decimal.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static float? GetFloat(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                float n;
                if (float.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static double? GetDouble(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                double n;
                if (double.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static Guid? GetGuid(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                try
                {
                    // The constructor throws on text that is not a GUID, and the catch turns that
                    // into null.
                    Guid n = new Guid(obj.ToString());
                    return n;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public static DateTime? GetDateTime(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                DateTime n;
                // Going through text drops detail that the default format omits, such as
                // milliseconds. A value at 10:00:00.500 comes back as 10:00:00.
                if (DateTime.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static bool? GetBool(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                bool n;
                // bool.TryParse accepts only True or False in any letter case. An integer 1, whose
                // text is "1", therefore yields null.
                if (bool.TryParse(obj.ToString(), out n)) return n;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public static byte[] GetBinary(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                // Casts directly, so a value that is not a byte array throws InvalidCastException
                // instead of yielding null.
                return (byte[])obj;
            }
            else
            {
                return null;
            }
        }

        public static String GetString(object obj)
        {
            if (obj != null && obj != DBNull.Value)
            {
                return obj.ToString();
            }
            else
            {
                // Missing values become an empty string, never null.
                return String.Empty;
            }
        }
    }
}
