using System.Text.RegularExpressions;

namespace Tools
{
    public class Regexs
    {
        /// <summary>A mainland mobile number: 11 digits starting with 1 and then 3 to 9.</summary>
        public static bool IsMobile(string input)
        {
            return input != null && Regex.IsMatch(input, @"^1[3-9]\d{9}$");
        }
    }
}
