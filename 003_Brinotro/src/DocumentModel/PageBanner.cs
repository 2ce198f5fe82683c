/*
 * Holds the paragraphs of a banner tied to one document and raises a single Changed event whenever
 * a paragraph is added, removed or itself changes. The collection's add handler hooks each new
 * paragraph's Changed event and the remove handler unhooks it, so edits inside a paragraph surface
 * as a banner change. EvaluateFields produces a filled-in copy and leaves the stored paragraphs
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Brinotro.DocumentModel
{
    public class PageBanner
    {
        private WordProcessorDocument _document;
        private Paragraphs _paragraphs;

        public PageBanner(WordProcessorDocument document)
        {
            _document = document;
            _paragraphs = new Paragraphs(_document);

            _paragraphs.BeforeParagraphAdded += new ParagraphEventHandler(Paragraphs_BeforeParagraphAdded);
            _paragraphs.ParagraphRemoving += new CancelParagraphEventHandler(Paragraphs_ParagraphRemoving);
            _paragraphs.ParagraphAdded += new ParagraphEventHandler(Paragraphs_ParagraphAdded);
            _paragraphs.ParagraphRemoved += new ParagraphEventHandler(Paragraphs_ParagraphRemoved);
        }

        public event EventHandler Changed;
        protected virtual void OnChanged(EventArgs e)
        {
            if (Changed != null) Changed(this, e);
        }

        protected void InvokeChanged()
        {
            OnChanged(EventArgs.Empty);
        }

        public bool IsEmpty
        {
            get { return _paragraphs.Count == 0; }
        }

        public Paragraphs Paragraphs
        {
            get { return _paragraphs; }
        }

        private void Paragraphs_ParagraphRemoving(object sender, CancelParagraphEventArgs e)
        {

        }

        private void Paragraphs_BeforeParagraphAdded(object sender, ParagraphEventArgs e)
        {

        }

        private void Paragraphs_ParagraphAdded(object sender, ParagraphEventArgs e)
        {
            e.Paragraph.Changed += new ParagraphEventHandler(Paragraph_Changed);
            InvokeChanged();
        }

        private void Paragraphs_ParagraphRemoved(object sender, ParagraphEventArgs e)
        {
            // A new delegate with the same target and method compares equal, so this removes the
            // handler hooked when the paragraph was added.
            e.Paragraph.Changed -= new ParagraphEventHandler(Paragraph_Changed);
            InvokeChanged();
        }

        private void Paragraph_Changed(object sender, ParagraphEventArgs e)
        {
            InvokeChanged();
        }

        /// <summary>
        /// Returns a new collection of cloned text paragraphs in which every occurrence of each key
        /// is replaced by its value's ToString. Paragraphs of other kinds are left out. Keys are
        /// applied in dictionary order, so a key can match text inserted by an earlier value. E.g.
        /// with key "#P" mapped to 3, "Page #P" becomes "Page 3". A null value throws on ToString.
        /// </summary>
        public Paragraphs EvaluateFields(Dictionary<string, object> fields)
        {
            Paragraphs answer = new Paragraphs(_document);
            for(Paragraph para = _paragraphs.First; para != null; para = para.NextParagraph) {
                if (para is TextParagraph)
                {
                    TextParagraph tPara = ((TextParagraph)para).Clone();

                    foreach (string key in fields.Keys)
                    {
                        int start = 0;
                        string value = fields[key].ToString();
                        // Searching goes on after each replacement, so a value that contains its
                        // own key is not replaced again.
                        while ((start = tPara.Text.IndexOf(key, start)) >= 0)
                        {
                            tPara.Replace(new CharacterRange(start, key.Length), value);
                            start += value.Length;
                        }
                    }
                    answer.AddLast(tPara);
                }
            }
            return answer;
        }
    }
}
