/*
 * Builds digit strings from the local clock for timestamps and file names. Each public method
 * reads DateTime.Now once, so all fields in one result come from the same instant. Every field
 * after the year is padded to at least two digits.
 */
using System;

namespace UpDateImg
{
    public class DateStringSuppot
    {
        public static char[] rand = "C0qXp1ZwVA2oSe3DBi4FrGH5uJN6tKLPy7MaIlU8skYdjfTh9gRmzEnxWbcQv".ToCharArray();
        // One generator for all calls: a new time-seeded one per call repeats the same suffix.
        private static Random r = new Random();

        #region static method
        public static string getSystemTimeStr()
        {
            DateTime dt = System.DateTime.Now;
            return
                dt.Year.ToString() +
                DateStringSuppot.getDoubleBit(dt.Month.ToString()) +
                DateStringSuppot.getDoubleBit(dt.Day.ToString()) +
                DateStringSuppot.getDoubleBit(dt.Hour.ToString()) +
                DateStringSuppot.getDoubleBit(dt.Minute.ToString()) +
                DateStringSuppot.getDoubleBit(dt.Second.ToString());

        }
        /// <summary>
        /// Pads only one-character input with a leading zero, so "7" becomes "07", while "12" or
        /// "250" come back unchanged.
        /// </summary>
        private static string getDoubleBit(string str)
        {
            if (str.Length == 1)
            {
                str = "0" + str;
            }
            return str;
        }
        /// <summary>
        /// Appends milliseconds, which the two-digit padding leaves at three digits once they reach
        /// 100; 7 ms gives "07" and 250 ms gives "250", so the result is 16 or 17 characters long.
        /// </summary>
        public static string getSystemTimeString()
        {
            System.DateTime dt = System.DateTime.Now;
            return
                dt.Year.ToString() +
                DateStringSuppot.getDoubleBit(dt.Month.ToString()) +
                DateStringSuppot.getDoubleBit(dt.Day.ToString()) +
                DateStringSuppot.getDoubleBit(dt.Hour.ToString()) +
                DateStringSuppot.getDoubleBit(dt.Minute.ToString()) +
                DateStringSuppot.getDoubleBit(dt.Second.ToString()) +
                DateStringSuppot.getDoubleBit(dt.Millisecond.ToString());
        }
        public static string getYearAndMonth()
        {
            DateTime dt = System.DateTime.Now;
            return dt.Year.ToString() + DateStringSuppot.getDoubleBit(dt.Month.ToString());
        }
        public static string getMonthAndDay()
        {
            DateTime dt = System.DateTime.Now;
            // Substring(2) keeps the last two digits of a four-digit year, giving a six-character
            // yymmdd string.
            return dt.Year.ToString().Substring(2) + DateStringSuppot.getDoubleBit(dt.Month.ToString()) +
                DateStringSuppot.getDoubleBit(dt.Day.ToString()) ;
        }
        public static string getFilesName()
        {
            string FileStr = DateStringSuppot.getSystemTimeStr();
            // Ten draws from rand follow the 14-character stamp, making a 24-character name, and
            // r.Next(rand.Length) always yields a valid index.
            for (int i = 0; i < 10; i++)
            {
                FileStr += rand[r.Next(rand.Length)];
            }
            return FileStr;
        }
        #endregion
    }
}
