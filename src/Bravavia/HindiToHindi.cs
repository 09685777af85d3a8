/*
 * Rewrites Unicode Devanagari text one character at a time into the Kruti Dev encoding.
 * UnicodeToKrutiDev walks the string and moves the short i sign, and Convert looks each character
 * up in the map.
 */
using System.Collections.Generic;
using System.Text;

namespace Bravavia
{
    /// <summary>
    /// Converts Unicode Devanagari into the Kruti Dev font encoding, which the Hindi UI font uses.
    /// </summary>
    public static class HindiToHindi
    {
        /// <summary>
        /// Each Devanagari character maps to one or two output characters. A character missing
        /// here, such as a Latin letter or a digit, is copied unchanged by Convert.
        /// </summary>
        private static readonly Dictionary<char, string> map = new Dictionary<char, string>
        {
            {'अ', "v"}, {'आ', "vk"}, {'इ', "b"}, {'ई', "bZ"}, {'उ', "m"}, {'ऊ', "Å"}, {'ए', ","}, {'ऐ', ",s"}, {'ओ', "vks"}, {'औ', "vkS"},
            {'क', "d"}, {'ख', "[k"}, {'ग', "x"}, {'घ', "?k"}, {'ङ', "³"}, {'च', "p"}, {'छ', "N"}, {'ज', "t"}, {'झ', ">"}, {'ञ', "¥"},
            {'ट', "V"}, {'ठ', "B"}, {'ड', "M"}, {'ढ', "<"}, {'ण', ".k"}, {'त', "r"}, {'थ', "Fk"}, {'द', "n"}, {'ध', "/k"}, {'न', "u"},
            {'प', "i"}, {'फ', "Q"}, {'ब', "c"}, {'भ', "Hk"}, {'म', "e"}, {'य', ";"}, {'र', "j"}, {'ल', "y"}, {'व', "o"}, {'श', "'k"},
            {'ष', "\"k"}, {'स', "l"}, {'ह', "g"}, {'ा', "k"}, {'ी', "h"}, {'ु', "q"}, {'ू', "w"}, {'े', "s"}, {'ै', "S"}, {'ो', "ks"},
            {'ौ', "kS"}, {'ं', "a"}, {'ँ', "¡"}, {'ः', "%"}, {'्', "~"}, {'।', "A"}, {'ृ', "`"}
        };

        public static string UnicodeToKrutiDev(string text)
        {
            StringBuilder result = new StringBuilder();
            // Text must not be null; an empty string gives an empty result.
            for (int i = 0; i < text.Length; i++)
            {
                // The short i sign is written after its consonant but drawn before it: "f" goes
                // first.
                if (i + 1 < text.Length && text[i + 1] == 'ि')
                {
                    // The sign itself is dropped. An "f" goes ahead of the one character just
                    // before it, so a consonant followed by the sign becomes "f" and then that
                    // consonant's mapping.
                    result.Append('f').Append(Convert(text[i]));
                    i++;
                    continue;
                }
                result.Append(Convert(text[i]));
            }
            return result.ToString();
        }

        private static string Convert(char c)
        {
            string mapped;
            // Unmapped characters pass through instead of failing.
            return map.TryGetValue(c, out mapped) ? mapped : c.ToString();
        }
    }
}
