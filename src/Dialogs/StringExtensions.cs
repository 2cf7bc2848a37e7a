/*
 * String helpers that scramble text. ShuffleCharacters and ToggleCharacters both seed a CustomRNG
 * from ComputeChecksum of the text and of its Reverse, so the scrambling is driven by the text
 * itself. ShuffleCharacters reorders characters, while ToggleCharacters swaps chosen characters
 * for string-table values.
 */
using System;

namespace Dialogs
{
    internal static class StringExtensions
    {
        public static string ShuffleCharacters(this String data)
        {
            string Key = Reverse(data);
            // A negative checksum, possible once the sum overflows int, makes Convert.ToUInt32
            // throw OverflowException.
            CustomRNG Result = new CustomRNG(Convert.ToUInt32(ComputeChecksum(data)), Convert.ToUInt32(ComputeChecksum(Key)));
            int len = data.Length;
            string[] datarr = ToCharStrings(data);
            for (int i = 0; i < len; i++)
            {
                // Only swaps are made, so the result holds exactly the input's characters,
                // possibly reordered.
                int newpos = Result.Next(i, len);
                if (i != newpos)
                {
                    string temp = datarr[i];
                    datarr[i] = datarr[newpos];
                    datarr[newpos] = temp;
                }
            }
            return String.Concat(datarr);
        }

        public static string[] ToCharStrings(this String data)
        {
            int len = data.Length;
            string[] datarr = new string[len];
            for (int i = 0; i < len; i++)
            {
                datarr[i] = data[i].ToString();
            }
            return datarr;
        }

        public static string ToggleCharacters(this String data)
        {
            string Key = Reverse(data);
            CustomRNG Result = new CustomRNG(Convert.ToUInt32(ComputeChecksum(data)), Convert.ToUInt32(ComputeChecksum(Key)));
            int len = data.Length;
            String newdata = App.StringTable.GetString3();
            for (int i = 0; i < len; i++)
            {
                // A draw of 0 keeps the character; otherwise a character equal to the first
                // string-table value becomes the second, and any other character becomes the
                // first.
                int pos = Result.Next(0, 2);
                string data_letter = data[i].ToString();
                if (pos == 0)
                {
                    newdata += data_letter;
                }
                else
                {
                    if (data_letter == App.StringTable.GetString11())
                    {
                        newdata += App.StringTable.GetString14();
                    }
                    else
                    {
                        newdata += App.StringTable.GetString11();
                    }
                }
            }
            return newdata;
        }

        public static string Reverse(String Data)
        {
            // Reversal works on UTF-16 code units.
            Char[] charArray = Data.ToCharArray();
            Array.Reverse(charArray);
            return (new String(charArray));
        }

        public static int ComputeChecksum(this String Data)
        {
            int len = Data.Length;
            int str = 0;
            for (int i = 0; i < len; i++)
            {
                // Each code point is weighted by its 1-based position, so 'ab' gives 1*97 + 2*98 =
                // 293; the sum wraps on overflow in an unchecked context.
                str += (i + 1) * char.ConvertToUtf32(Data, i);
            }
            return str;
        }
    }
}
