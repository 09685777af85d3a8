// Stand-in for the ArabicSupport package: puts right-to-left text in the order a left-to-right
// text component shows it. Joining the letters into their contextual forms is the renderer's
// part, which is not rebuilt here.
using System;
using System.Linq;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string text)
        {
            return string.Join("\n", text.Split('\n').Select(line => new string(line.Reverse().ToArray())));
        }
    }
}
