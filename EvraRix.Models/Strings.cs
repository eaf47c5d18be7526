namespace EvraRix.Models
{
    public static class Strings
    {
        /// <summary>
        /// Return the string in Title Case
        /// </summary>
        /// <param name="str">Given string</param>
        /// <returns>Title Case string</returns>
        public static string ToTitleCase(this string str)
        {
            if (str == null)
                return null;

            // Lowercases everything after the first letter, so a word like "sÃO pAULO" becomes
            // "São paulo", and only the first letter of the whole string is capitalised.
            if (str.Length > 1)
            {
                str = str.ToLower();
                return char.ToUpper(str[0]) + str.Substring(1);
            }

            // Covers a single character and the empty string, where ToUpper leaves the empty
            // string unchanged.
            return str.ToUpper();
        }
    }
}
