/*
 * Converts between byte arrays and text made of hexadecimal byte words separated by spaces or
 * commas, including a fixed 16-byte form. Any parse failure returns null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALLEVIK.SCL
{
    public class DALLEVIKTypeConverter
    {
        public static byte[] ConvertStringToByteArrayHex(string data)
        {
            int i;
            int arrayLength;
            string word;

            char[] delimiterChars = { ' ', ',' };
            IEnumerator<string> wordItr = data.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries).
                ToList<string>().GetEnumerator();
            // A first pass counts the words to size the array, and Reset then rewinds the
            // enumerator for the conversion pass. For "0A, ff 1" there are three words, giving
            // bytes 0x0A, 0xFF and 0x01.
            arrayLength = 0;
            if (wordItr.MoveNext())
            {
                do { arrayLength++; }
                while (wordItr.MoveNext());
            }
            // Empty or delimiter-only input yields a zero-length array, not null.
            byte[] retArray = new byte[arrayLength];
            wordItr.Reset();

            i = 0;
            while (wordItr.MoveNext())
            {
                word = wordItr.Current;
                try
                {
                    retArray[i] = Convert.ToByte(word, 16);
                }
                catch (Exception) /* throws FormatException, OverflowException */
                {
                    // A word that is not hex, or that is above FF such as "100", makes the whole
                    // result null.
                    return (null);
                }
                i++;
            }
            return (retArray);
        }

        public static byte[] ConvertStringToUUID(string data)
        {
            int count;
            char[] delimiterChars = { ' ', ',' };
            IEnumerator<string> wordItr = data.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries).
                ToList<string>().GetEnumerator();
            byte[] retArray = new byte[16];
            wordItr.Reset();
            count = 0;

            while (wordItr.MoveNext())
            {
                string word = wordItr.Current;
                try
                {
                    // Only the first 16 words are parsed and later words are never checked. With
                    // fewer than 16 words, the remaining bytes stay zero.
                    if (count < 16)
                    {
                        retArray[count] = Convert.ToByte(word, 16);
                        count++;
                    }
                }
                catch (Exception) /* throws FormatException, OverflowException */
                {
                    return (null);
                }
            }
            return (retArray);
        }

        public static string ConvertByteArrayHexToString(byte[] data)
        {
            int i;
            string tmpString = "";

            if (data != null)
            {
                i = 0;
                if (0 < data.Length)
                {
                    do
                    {
                        // Each byte becomes two lowercase hex digits and a space, so {0x0A, 0xFF}
                        // gives "0a ff " with a trailing space, which the parsers above accept
                        // back.
                        tmpString += string.Format("{0:x2} ", data[i]);
                        ++i;
                    }
                    while (i < data.Length);
                }
            }
            return tmpString;
        }
    }
}
