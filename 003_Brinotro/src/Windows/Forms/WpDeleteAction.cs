/*
 * Deletes at the caret or deletes the selection in a WordProcessor as an undoable step. Perform
 * builds a transaction that holds a selection marker and this action. When the transaction is
 * redone, PerformAction deletes and saves what it removed in _text and where in _index.
 * UnperformAction reinserts that text there.
 */
using System;
using System.Collections.Generic;
using Brinotro.DocumentModel;
using System.Drawing;

namespace Brinotro.Windows.Forms
{
    public class WpDeleteAction : WpAction
    {
        private enum DeleteType
        {
            SingleChar,
            Selection
        }

        #region Private Data
        // Nothing deleted (the end of the document) leaves nothing to put back.
        private string _text = "";
        // Where the text was deleted, as the selection's flat start index.
        private int _index;
        #endregion

        #region Public Data
        /// <summary>
        /// Constructor
        /// </summary>
        public WpDeleteAction()
        {
        }
        #endregion

        #region protected
        protected override void UnperformAction(WordProcessor wordProcessor)
        {
            // Undo puts the saved text back where it was deleted, before the selection marker
            // restores the selection; the page break marker puts a page break back.
            wordProcessor.Selection.SetSelection(_index, false);
            if (_text == "__PAGEBREAK__")
                wordProcessor.Selection.Replace(new PageBreak());
            else
                wordProcessor.Selection.Replace(_text);
        }

        /// <summary>
        /// Deletes nothing itself: it returns a transaction that has not run, and the delete
        /// happens when that transaction's Redo calls PerformAction.
        /// </summary>
        public static WpTransaction Perform(WordProcessor wordProcessor)
        {
            WpTransaction transaction = new WpTransaction();
            // The selection marker comes first, so undo puts the selection back after the deleted
            // text is restored.
            transaction.AppendTransaction(new WpSelectionMarkerAction(wordProcessor.Selection.GetSelectionInfo()));
            transaction.AppendTransaction(new WpDeleteAction());
            return transaction;
        }

        protected override void PerformAction(WordProcessor wordProcessor)
        {
            // Taken before anything is deleted, so UnperformAction can put the caret back at this
            // index.
            _index = wordProcessor.Selection.Normalize().StartIndex;
            if (wordProcessor.Selection.IsEmpty)
            {
                if (wordProcessor.Selection.End.Paragraph is TextParagraph)
                {
                    TextParagraph paragraph = (TextParagraph)wordProcessor.Selection.End.Paragraph;
                    // If the caret is before a character, that one character is saved and cleared,
                    // so a caret at 2 in "abcd" saves "c".
                    if (wordProcessor.Selection.End.InsertIndex < paragraph.Length)
                    {
                        _text = paragraph.Text[wordProcessor.Selection.End.InsertIndex].ToString();
                        paragraph.Clear(new CharacterRange(wordProcessor.Selection.End.InsertIndex, 1));
                        wordProcessor.UpdateCaretPosition();
                    }
                    else
                    {
                        // If the caret is at the paragraph's end, the next text paragraph is
                        // joined or a following page break is removed. With no next paragraph,
                        // nothing is deleted and _text stays empty.
                        Paragraph nextParagraph = paragraph.NextParagraph;
                        if (nextParagraph != null)
                        {
                            if (nextParagraph is TextParagraph)
                            {
                                paragraph.Join((TextParagraph)nextParagraph);
                                // The paragraph boundary is recorded as "\r\n" so that
                                // UnperformAction reinserts it as text.
                                _text = "\r\n";
                            }
                            else if (nextParagraph is PageBreak)
                            {
                                wordProcessor.Document.Paragraphs.Remove(nextParagraph);
                                _text = "__PAGEBREAK__";
                            }
                        }
                    }
                }
                else if (wordProcessor.Selection.End.Paragraph is PageBreak)
                {
                    // On a page break, only caret index 0 deletes it; any other index does
                    // nothing.
                    if (wordProcessor.Selection.End.InsertIndex == 0)
                    {
                        Paragraph nextParagraph = wordProcessor.Selection.End.Paragraph.NextParagraph;
                        wordProcessor.Document.Paragraphs.Remove(wordProcessor.Selection.End.Paragraph);
                        _text = "__PAGEBREAK__";
                        // If the removed break was the last paragraph, a new text paragraph built
                        // from the current last one is added, so the caret has somewhere to land.
                        if (nextParagraph == null)
                        {
                            nextParagraph = new TextParagraph(wordProcessor.GetModelTextParagraph(wordProcessor.Document.Paragraphs.Last));
                            wordProcessor.Document.Paragraphs.AddLast(nextParagraph);
                        }
                        wordProcessor.Selection.SetSelection(new DocumentPosition(nextParagraph, 0));
                    }
                }
            }
            else
            {
                // A selection's text is saved before it is cleared, so undo can reinsert it.
                _text = wordProcessor.Selection.Text;
                wordProcessor.Selection.Clear();
            }
        }
        #endregion
    }
}
