/*
 * Holds an ordered list of level formats, indexed by nesting level, and wraps deeper levels back
 * to the start when AutoCycle is on. The static properties build a fresh instance from fixed
 * default arrays on every read, so changes to a returned list never reach the shared defaults.
 */
using System;
using System.Collections.Generic;

namespace Brinotro.DocumentModel
{
    public class OutlineLevelFormats
    {
        /// <summary>
        /// Default numbering runs Roman, then letters, then integers, each followed by a period,
        /// e.g. "II.", "B.", "3.".
        /// </summary>
        private static OutlineLevelFormat[] _defaultNumberingFormats = new OutlineLevelFormat[] 
            {new OutlineLevelFormat(OutlineFormatType.UpperRoman, "", "."), 
             new OutlineLevelFormat(OutlineFormatType.UpperAlpha, "", "."),
             new OutlineLevelFormat(OutlineFormatType.Integer, "", ".")};

        private static OutlineLevelFormat[] _defaultBulletFormats = new OutlineLevelFormat[] 
        {
            new OutlineLevelFormat(OutlineFormatType.FilledEllipse, "", ""),
            new OutlineLevelFormat(OutlineFormatType.EmptyEllipse, "", ""),
            new OutlineLevelFormat(OutlineFormatType.FilledSquare, "", "")
        };

        private List<OutlineLevelFormat> _formats = new List<OutlineLevelFormat>();
        private bool _autoCycle = true;

        public static OutlineLevelFormats DefaultNumberingFormats
        {
            get
            {
                OutlineLevelFormats answer = new OutlineLevelFormats();
                foreach (OutlineLevelFormat format in _defaultNumberingFormats) answer.Add(format);
                return answer;
            }
        }

        public static OutlineLevelFormats DefaultBulletingFormats
        {
            get 
            {
                OutlineLevelFormats answer = new OutlineLevelFormats();
                foreach (OutlineLevelFormat format in _defaultBulletFormats) answer.Add(format);
                return answer;
            }
        }

        public bool AutoCycle
        {
            get { return _autoCycle; }
            set { _autoCycle = value; }
        }

        public OutlineLevelFormat this[int index]
        {
            get
            {
                // With AutoCycle on, an index past the end is taken modulo Count, so with three
                // formats index 4 maps to 1. An empty list then divides by zero. With AutoCycle
                // off, an out-of-range index throws from the list.
                if (index > Count - 1 && _autoCycle)
                {
                    Math.DivRem(index, Count, out index);
                }
                return _formats[index];
            }
        }

        public void Add(OutlineLevelFormat format)
        {
            _formats.Add(format);
        }

        public int Count
        {
            get { return _formats.Count; }
        }
    }
}
