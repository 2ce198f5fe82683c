/*
 * Keeps, for each outline level, the widest numbering width measured so far and the paragraphs
 * that reach it. EvaluateDocument measures every numbered text paragraph and feeds each width to
 * SetCurrentNumberingWidth. Removing paragraphs through CheckRemovedParagraph drops a level's
 * width to 0 once none of its widest paragraphs remain. Levels whose width changes are added to
 * FlaggedLevels, which nothing here clears.
 */
using System;
using System.Collections.Generic;
using Brinotro.DocumentModel;

namespace Brinotro.Windows.Forms
{
    public class UniformNumberingHelper
    {
        private Dictionary<int, int> _numberingWidths = new Dictionary<int, int>();
        private Dictionary<int, List<TextParagraph>> _outlineParagraphs = new Dictionary<int, List<TextParagraph>>();
        /// <summary>
        /// A level is added at most once, however often its width changes.
        /// </summary>
        private List<int> _flaggedLevels = new List<int>();

        public List<int> FlaggedLevels
        {
            get { return _flaggedLevels; }
        }

        /// <summary>
        /// Clears widths only; the reference lists and flags stay, though the next width set for a
        /// level replaces its list.
        /// </summary>
        public void ResetAll()
        {
            _numberingWidths.Clear();
        }

        public void Reset(int outlineLevel)
        {
            if (_numberingWidths.ContainsKey(outlineLevel))
            {
                _numberingWidths.Remove(outlineLevel);
            }
        }

        /// <summary>
        /// A new maximum replaces the level's reference list with just this paragraph and flags the
        /// level.
        /// </summary>
        private void SetNewOutlineWidth(TextParagraph paragraph, int width)
        {
            if (_outlineParagraphs.ContainsKey(paragraph.Style.OutlineLevel)) _outlineParagraphs[paragraph.Style.OutlineLevel].Clear();
            if (!_numberingWidths.ContainsKey(paragraph.Style.OutlineLevel))
                _numberingWidths.Add(paragraph.Style.OutlineLevel, 0);

            _numberingWidths[paragraph.Style.OutlineLevel] = width;
            FlagLevel(paragraph.Style.OutlineLevel);
            AddParagraphAsOutlineReference(paragraph);
        }

        /// <summary>
        /// Narrower widths are ignored and never lower the stored value. E.g. level 1 at 20 with
        /// paragraphs A and B: C at 24 gives width 24 with [C], D at 24 then gives [C, D], and E at
        /// 18 changes nothing.
        /// </summary>
        public void SetCurrentNumberingWidth(TextParagraph paragraph, int width)
        {
            if (_numberingWidths.ContainsKey(paragraph.Style.OutlineLevel))
            {
                if (width > _numberingWidths[paragraph.Style.OutlineLevel])
                    SetNewOutlineWidth(paragraph, width);
                else if (width == _numberingWidths[paragraph.Style.OutlineLevel])
                    AddParagraphAsOutlineReference(paragraph);
            }
            else
            {
                SetNewOutlineWidth(paragraph, width);
            }
        }

        public int GetCurrentNumberingWidth(int outlineLevel)
        {
            if (_numberingWidths.ContainsKey(outlineLevel)) return _numberingWidths[outlineLevel];
            else return 0;
        }

        private void FlagLevel(int outlineLevel)
        {
            if (!_flaggedLevels.Contains(outlineLevel)) _flaggedLevels.Add(outlineLevel);
        }

        private void AddParagraphAsOutlineReference(TextParagraph paragraph)
        {
            if (!_outlineParagraphs.ContainsKey(paragraph.Style.OutlineLevel))
                _outlineParagraphs.Add(paragraph.Style.OutlineLevel, new List<TextParagraph>());
            if (!_outlineParagraphs[paragraph.Style.OutlineLevel].Contains(paragraph))
                _outlineParagraphs[paragraph.Style.OutlineLevel].Add(paragraph);
        }

        /// <summary>
        /// The list is found by the paragraph's outline level at the time of this call. When the
        /// last reference leaves, the level's width becomes 0 and the level is flagged, so any
        /// positive width measured next becomes the new maximum.
        /// </summary>
        private void RemoveParagraphFromOutlineReference(TextParagraph paragraph)
        {
            if (!_outlineParagraphs.ContainsKey(paragraph.Style.OutlineLevel)) return;
            if (_outlineParagraphs[paragraph.Style.OutlineLevel].Contains(paragraph))
            {
                _outlineParagraphs[paragraph.Style.OutlineLevel].Remove(paragraph);
                if ((_outlineParagraphs[paragraph.Style.OutlineLevel].Count == 0) && (_numberingWidths.ContainsKey(paragraph.Style.OutlineLevel)))
                {
                    _numberingWidths[paragraph.Style.OutlineLevel] = 0;
                    FlagLevel(paragraph.Style.OutlineLevel);
                }
            }
        }

        public void CheckRemovedParagraph(TextParagraph paragraph)
        {
            RemoveParagraphFromOutlineReference(paragraph);
        }

        /// <summary>
        /// Nothing is reset first, so widths only grow across calls unless Reset or ResetAll ran
        /// before.
        /// </summary>
        public void EvaluateDocument(WordProcessorDocument document, IntPtr hDC)
        {
            for (Paragraph para = document.Paragraphs.First; para != null; para = para.NextParagraph)
            {
                if (para is TextParagraph)
                {
                    TextParagraph tPara = (TextParagraph)para;
                    if (tPara.Style.BulletStyle == BulletsAndNumberingStyle.Numbering)
                    {
                        SetCurrentNumberingWidth(tPara, NumberingMeasurer.GetNumberingWidth(hDC, tPara));
                    }
                }
            }
        }
    }
}
