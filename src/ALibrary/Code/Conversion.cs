/*
 * Offers static helpers that strip accents from text, turn a byte count into a short size label,
 * and convert between longs and base-36 or base-62 digit strings. The four base converters share
 * one digit table and the private Reverse helper, because encoding produces digits least
 * significant first and decoding weighs them from the right.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace ALibrary.Code
{
    public class Conversion
    {
        /// <summary>
        /// The index of each character is its digit value. The first 36 entries serve base 36 and
        /// all 62 serve base 62, so letter case matters only in base 62.
        /// </summary>
        private const string clist = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        //Remove Accent
        public static string RemoveDiacritics(string s)
        {
            // FormD splits an accented letter into its base letter plus combining marks, and the
            // loop then drops the NonSpacingMark characters, so "é" becomes "e".
            string normalizedString = s.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < normalizedString.Length; i++)
            {
                char c = normalizedString[i];
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }

            return sb.ToString();
        }

       public static string GetFileSizeText(long aBytes)
        {
            decimal totalBytes = Convert.ToDecimal(aBytes);            
            decimal retnum = totalBytes / 1024 / 1024/ 1024;
            string retstr = "GB";

            // Steps down to the next smaller unit while the whole part is zero. For 1536 bytes, GB
            // and MB both truncate to 0 and KB gives 1.5, so the label is "1.5 KB"; anything under
            // 1024 bytes stays a fraction of a KB.
            if (Math.Truncate(retnum)  == 0) {
               retnum = totalBytes / 1024 / 1024;
               retstr = "MB";
            }


            if (Math.Truncate(retnum) == 0)
            {
                retnum = totalBytes / 1024;                
                retstr = "KB";
            }                

           // The format shows one or two decimals, so 1.5 prints as "1.5" and 1.456 rounds to
           // "1.46".
           return string.Format("{0:0.0#}", retnum) + " " + retstr;
           
        }

        public static long base36decode(string inputString)
        {           
            // Lowercased so that upper-case input decodes like lower case, then reversed so that
            // position i carries weight 36^i. For example, "1z" becomes "z1", which gives 35 +
            // 1*36 = 71.
            inputString = Reverse(inputString.ToLowerInvariant());
            long decodedInt = 0;
            int i = 0;
            foreach (char c in inputString)
            {
               decodedInt += clist.IndexOf(c) * (long)(Math.Pow(36, i));
               i++;
            }
            return decodedInt;
        }

        public static string base36encode(long inputNumber)
        {
            char[] clistarr = clist.ToCharArray();
            StringBuilder sb = new StringBuilder();
            // Emits the lowest digit first and stops at zero, so an input of 0 yields an empty
            // string. The input is expected to be non-negative.
            while (inputNumber != 0)
            {
                sb.Append(clistarr[inputNumber % 36]);
                inputNumber /= 36;
            }
            return Reverse(sb.ToString());
        }

        public static long base62decode(string inputString)
        {
            // No lowercasing here, because base 62 uses both cases. For example, "10" reversed to
            // "01" gives 0 + 1*62 = 62.
            inputString = Reverse(inputString);
            long decodedInt = 0;
            int i = 0;
            foreach (char c in inputString)
            {
                decodedInt += clist.IndexOf(c) * (long)(Math.Pow(62, i));
                i++;
            }
            return decodedInt;
        }

        public static string base62encode(long inputNumber)
        {
            char[] clistarr = clist.ToCharArray();
            StringBuilder sb = new StringBuilder();
            while (inputNumber != 0)
            {
                sb.Append(clistarr[inputNumber % 62]);
                inputNumber /= 62;
            }
            return Reverse(sb.ToString());
        }

        private static string Reverse(string input)
        {
                var characters = new Stack<Char>();
                foreach (var aChar in input)
                {
                    characters.Push(aChar);
                }

                var sb = new StringBuilder();
                while (characters.Count > 0)
                {
                    sb.Append(characters.Pop());
                }

                return sb.ToString();
            }
    }
}
