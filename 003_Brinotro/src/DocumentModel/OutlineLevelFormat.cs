/*
 * Formats the marker for one outline level: optional text before, then a glyph or a number
 * rendered from the item's value, then optional text after. ToString(int) picks the rendering by
 * format type. Letter styles go through ToAlpha and numeral styles through ToRoman, and the lower
 * variants lowercase that output. Because this is a mutable struct, a value read from a list or
 * property is a copy, so setting its properties does not change the stored one.
 */
using System;

namespace Brinotro.DocumentModel
{
    public struct OutlineLevelFormat
    {
        private OutlineFormatType _formatType;
        private string _preValueText;
        private string _postValueText;

        public OutlineLevelFormat(OutlineFormatType formatType) : this(formatType, null, null)
        {
        }

        public OutlineLevelFormat(OutlineFormatType formatType, string preValueText, string postValueText)
        {
            _formatType = formatType;
            _preValueText = preValueText;
            _postValueText = postValueText;
        }

        public OutlineFormatType FormatType
        {
            get { return _formatType; }
            set { _formatType = value; }
        }

        public string PreValueText
        {
            get { return _preValueText; }
            set { _preValueText = value; }
        }

        public string PostValueText
        {
            get { return _postValueText; }
            set { _postValueText = value; }
        }

        private string ToAlpha(int value)
        {
            // Letters repeat rather than carry: 1–26 give A–Z and 27–52 give AA–ZZ. For 28,
            // numChars is ceil(28/26)=2 and 27 mod 26 is 1, so the result is "BB". A value of 0
            // gives an empty string, and a negative value makes PadRight throw.
            int numChars = (int)Math.Ceiling(value / 26.0f);
            int charValue;

            Math.DivRem(value - 1, 26, out charValue);
            return "".PadRight(numChars, (char)(charValue + 65));
        }

        private string ToRoman(int value)
        {
            char[] baseChars = new char[] {'I', 'X', 'C', 'M'};
            char[] midChars = new char[] {'V', 'L', 'D'};
            int[] charCounts;
            string answer;
            int current;

            // Counts of thousands, hundreds, tens and ones sit at indexes 3, 2, 1 and 0. The loop
            // takes the largest unit first, so indexes 0–2 end between 0 and 9 while thousands are
            // unbounded. Zero or negative input skips the loop and yields an empty string.
            charCounts = new int[4] {0, 0, 0, 0};
            answer = "";
            while (value > 0)
            {
                if (value >= 1000) { charCounts[3]++; value -= 1000; }
                else if (value >= 100) { charCounts[2]++; value -= 100;  }
                else if (value >= 10) { charCounts[1]++; value -= 10; }
                else if (value >= 1) { charCounts[0]++; value--; }
            }
            // A digit of 1–3 repeats the unit, 4 is the unit plus the five-symbol, 5–8 is the
            // five-symbol plus extra units, and 9 is the unit plus the next unit. For 1994 the
            // counts are {4,9,9,1}, giving CM, XC and IV, then a leading M: MCMXCIV.
            for(current = 2; current >=0; current--)
            {
                if (charCounts[current] < 5)
                {
                    if (charCounts[current] == 4)
                    {
                        answer += baseChars[current];
                        answer += midChars[current];
                    }
                    else
                    {
                        answer += "".PadRight(charCounts[current], baseChars[current]);
                    }
                }
                else if(charCounts[current] >= 5)
                {
                    if (charCounts[current] <= 8)
                    {
                        answer += midChars[current];
                        answer += "".PadRight(charCounts[current] - 5, baseChars[current]);
                    }
                    else
                    {
                        answer += "".PadRight(charCounts[current] - 8, baseChars[current]);
                        answer += baseChars[current + 1];
                    }
                }
            }
            // Thousands have no five-symbol, so they are only repeated Ms; 4000 becomes MMMM.
            answer = "".PadLeft(charCounts[3], baseChars[3]) + answer;
            return answer;
        }
        
        public string ToString(int value)
        {
            string answer = "";
            if(_preValueText != null) answer += _preValueText;
            // Bullet types append one fixed character whatever the value. A type with no case here
            // adds nothing between the pre-text and post-text.
            switch (_formatType)
            {
                case OutlineFormatType.Bullseye: answer += '¤'; break;
                case OutlineFormatType.Diamond: answer += 's'; break;
                case OutlineFormatType.EmptyEllipse: answer += '¡'; break;
                case OutlineFormatType.FilledEllipse: answer += 'l'; break;
                case OutlineFormatType.FilledSquare: answer += 'n'; break;
                case OutlineFormatType.Integer: answer += value.ToString(); break;
                case OutlineFormatType.LowerAlpha: answer += ToAlpha(value).ToLower(); break;
                case OutlineFormatType.LowerRoman: answer += ToRoman(value).ToLower(); break;
                case OutlineFormatType.Star: answer += '«'; break;
                case OutlineFormatType.UpperAlpha: answer += ToAlpha(value); break;
                case OutlineFormatType.UpperRoman: answer += ToRoman(value); break;
            }
            if(_postValueText != null) answer += _postValueText;
            return answer;
        }
    }
}
