/*
 * Text helpers for display: ordinal suffixes, one-decimal numbers, compact day/hour/minute
 * durations and right-to-left handling. CheckArabic and RightAdjustTextIfContainsArabic both scan
 * the string code point by code point against RightToLeftRanges. When any character falls in a
 * range, CheckArabic reshapes the text through ArabicSupport.ArabicFixer, and
 * RightAdjustTextIfContainsArabic moves a left-anchored Text to the matching right anchor.
 */
using System;
using UnityEngine;
using System.Text;
using UnityEngine.UI;

namespace com.syvefen.fra.utils
{
    public class StringUtils
    {
        // Inclusive code point ranges that are written right to left.
        private static readonly int[,] RightToLeftRanges =
        {
            { 0x5BE, 0x5BE }, { 0x5C0, 0x5C0 }, { 0x5C3, 0x5C3 }, { 0x5C6, 0x5C6 },
            { 0x5D0, 0x5EA }, { 0x5F0, 0x5F4 }, { 0x608, 0x608 }, { 0x60B, 0x60B },
            { 0x60D, 0x60D }, { 0x61B, 0x61B }, { 0x61E, 0x64A }, { 0x66D, 0x66F },
            { 0x671, 0x6D5 }, { 0x6E5, 0x6E6 }, { 0x6EE, 0x6EF }, { 0x6FA, 0x70D },
            { 0x710, 0x710 }, { 0x712, 0x72F }, { 0x74D, 0x7A5 }, { 0x7B1, 0x7B1 },
            { 0x7C0, 0x7EA }, { 0x7F4, 0x7F5 }, { 0x7FA, 0x7FA }, { 0x800, 0x815 },
            { 0x81A, 0x81A }, { 0x824, 0x824 }, { 0x828, 0x828 }, { 0x830, 0x83E },
            { 0x840, 0x858 }, { 0x85E, 0x85E }, { 0x200F, 0x200F },
            { 0xFB1D, 0xFB1D }, { 0xFB1F, 0xFB28 }, { 0xFB2A, 0xFB36 }, { 0xFB38, 0xFB3C },
            { 0xFB3E, 0xFB3E }, { 0xFB40, 0xFB41 }, { 0xFB43, 0xFB44 }, { 0xFB46, 0xFBC1 },
            { 0xFBD3, 0xFD3D }, { 0xFD50, 0xFD8F }, { 0xFD92, 0xFDC7 }, { 0xFDF0, 0xFDFC },
            { 0xFE70, 0xFE74 }, { 0xFE76, 0xFEFC },
            { 0x10800, 0x10805 }, { 0x10808, 0x10808 }, { 0x1080A, 0x10835 }, { 0x10837, 0x10838 },
            { 0x1083C, 0x1083C }, { 0x1083F, 0x10855 }, { 0x10857, 0x1085F }, { 0x10900, 0x1091B },
            { 0x10920, 0x10939 }, { 0x1093F, 0x1093F }, { 0x10A00, 0x10A00 }, { 0x10A10, 0x10A13 },
            { 0x10A15, 0x10A17 }, { 0x10A19, 0x10A33 }, { 0x10A40, 0x10A47 }, { 0x10A50, 0x10A58 },
            { 0x10A60, 0x10A7F }, { 0x10B00, 0x10B35 }, { 0x10B40, 0x10B55 }, { 0x10B58, 0x10B72 },
            { 0x10B78, 0x10B7F }
        };

        public static string GetNumberSuffix(int number)
        {
            // Only the last two digits count: 11 to 20 take "th", otherwise the last digit
            // decides. For example 112 becomes 12 and gives "th", 122 gives "nd", 101 gives "st",
            // and negative numbers always give "th".
            int i = number%100;
            if (i > 10 && i < 21) return "th";
            int j = i%10;
            if (j == 1) return "st";
            if (j == 2) return "nd";
            if (j == 3) return "rd";
            return "th";
        }
        
        public static string FloatStringWith1Decimal(float number)
        {
            // "#.#" rounds to one decimal and drops zero digits: 2.5 gives "2.5", 3.0 gives "3"
            // and becomes "3.0", and 0 gives an empty string that becomes ".0".
            string result = number.ToString("#.#");
            if (result.Contains(".") == false)
                result += ".0";

            return result;
        }

        public static string FormatTime(long timer)
        {
            StringBuilder strResult = new StringBuilder();
            // Only the Days, Hours and Minutes parts of the TimeSpan are shown; seconds are
            // dropped.
            TimeSpan timeSpan = TimeSpan.FromSeconds(timer);
            if (timeSpan.Days > 0)
            {
                strResult.Append(timeSpan.Days);
                strResult.Append("D");
            }

            if (timeSpan.Hours > 0)
            {
                if (strResult.Length != 0)
                {
                    strResult.Append(' ');
                }

                strResult.Append(timeSpan.Hours);
                strResult.Append("H");
            }

            if (strResult.Length != 0)
            {
                strResult.Append(' ');
            }

            // Minutes are raised to at least 1. For example 3700 s gives "1H 1M", 90061 s gives
            // "1D 1H 1M", 3600 s gives "1H 1M" and 30 s gives "1M".
            strResult.Append(Mathf.Clamp(timeSpan.Minutes, 1, timeSpan.Minutes));
            strResult.Append("M");
            return strResult.ToString();
        }

        public static string CheckArabic(string input)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(input))
                return input;

            var isArabicish = IsAnyCharacterRightToLeft(input);

            // Only strings with at least one right-to-left character go through ArabicFixer; all
            // others come back as the same instance.
            if (isArabicish)
                return ArabicSupport.ArabicFixer.Fix(input, false, false);

            return input;
        }

        public static void RightAdjustTextIfContainsArabic(string text, Text field)
        {
            if (string.IsNullOrEmpty(text) || field == null)
                return;

            var isArabicish = IsAnyCharacterRightToLeft(text);

            if (isArabicish)
            {
                // Only the three left anchors are mirrored; centred or right-aligned text keeps
                // its alignment.
                if (field.alignment == TextAnchor.UpperLeft)
                    field.alignment = TextAnchor.UpperRight;
                else if (field.alignment == TextAnchor.MiddleLeft)
                    field.alignment = TextAnchor.MiddleRight;
                else if (field.alignment == TextAnchor.LowerLeft)
                    field.alignment = TextAnchor.LowerRight;
            }
        }

        private static bool IsAnyCharacterRightToLeft(string s)
        {
            for (var i = 0; i < s.Length;)
            {
                // ConvertToUtf32 joins a surrogate pair into one code point, so ranges from
                // 0x10800 up can match, and the index then steps by 2. A lone surrogate makes
                // ConvertToUtf32 throw.
                var codePoint = char.ConvertToUtf32(s, i);

                if (IsRightToLeftCodePoint(codePoint))
                {
                    return true;
                }
                
                i += char.IsSurrogatePair(s, i) ? 2 : 1;
            }
            return false;
        }

        private static bool IsRightToLeftCodePoint(int codePoint)
        {
            // Linear scan over the inclusive ranges that returns at the first match.
            for (var r = 0; r < RightToLeftRanges.GetLength(0); r++)
            {
                if (codePoint >= RightToLeftRanges[r, 0] && codePoint <= RightToLeftRanges[r, 1])
                    return true;
            }
            return false;
        }
    }
}
