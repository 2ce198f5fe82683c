namespace Brinotro.Windows.Forms {
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	using Brinotro;
	using Brinotro.DocumentModel;

	/// <summary>
	/// Base class for renderers of <see cref="Brinotro.DocumentModel.WordProcessorDocument"/> instances
	/// </summary>
	public abstract class WpDocumentRenderer : IDisposable {
		private WordProcessorDocument _document;
		/// <summary>
		/// Change mode for paragraph
		/// </summary>
		public enum InvalidationMode {
			/// <summary>
			/// Paragraph added
			/// </summary>
			Added,
			/// <summary>
			/// Paragraph removed
			/// </summary>
			Removed,
			/// <summary>
			/// Paragraph modified
			/// </summary>
			Modified
		}

		/// <summary>
		/// Paragraph change info
		/// </summary>
		public struct ParagraphChangeData {
			private InvalidationMode _mode;
			private int _index;

			/// <summary>
			/// Create and initialize paragraph change data
			/// </summary>
			/// <param name="mode">The change mode to initialize the paragraph change data</param>
			public ParagraphChangeData(InvalidationMode mode)
				: this(mode, 0) {
			}

			/// <summary>
			/// Create and initialize paragraph change data
			/// </summary>
			/// <param name="mode">The change mode to initialize the paragraph change data</param>
			/// <param name="index">The paragraph index to initialize the paragraph change data</param>
			public ParagraphChangeData(InvalidationMode mode, int index) {
				_mode = mode;
				_index = index;
			}

			/// <summary>
			/// Gets the paragraph change mode
			/// </summary>
			public InvalidationMode Mode { get { return this._mode; } }

			/// <summary>
			/// Get the index of the paragraph to which the change data applies
			/// </summary>
			public int Index { get { return this._index; } }
		}

		private Dictionary<Paragraph, ParagraphChangeData> _invalidatedParagraphInfo = new Dictionary<Paragraph, ParagraphChangeData>();
		private List<Paragraph> _invalidatedParagraphs = new List<Paragraph>();

		/// <summary>
		/// Create and initialize a renderer of <see cref="Brinotro.DocumentModel.WordProcessorDocument"/>
		/// </summary>
		/// <param name="document">The <see cref="Brinotro.DocumentModel.WordProcessorDocument"/> for which to create
		/// the renderer</param>
		public WpDocumentRenderer(WordProcessorDocument document) {
			this._document = document;

			this._document.ParagraphAdded += new ParagraphEventHandler(document_ParagraphAdded);
			this._document.ParagraphRemoved += new ParagraphEventHandler(document_ParagraphRemoved);
			this._document.ParagraphChanged += new ParagraphEventHandler(document_ParagraphChanged);
			this._document.FontChanged += new EventHandler(document_FontChanged);
			this._document.FontColorChanged += new EventHandler(document_FontColorChanged);
			this._document.PageMarginsChanged += new EventHandler(document_PageMarginsChanged);
			this._document.LandscapeChanged += new EventHandler(document_LandscapeChanged);
			this._document.PageSizeChanged += new EventHandler(document_PageSizeChanged);
			this._document.NumberingLayoutChanged += new EventHandler(document_NumberingLayoutChanged);

			// Queues every paragraph already in the document as Added. The Update calls this
			// triggers run only when IsInitialized is true, so a derived renderer that isn't ready
			// yet keeps the whole queue until a later Update.
			this.InvalidateAllParagraphs(InvalidationMode.Added);
		}

		private void document_NumberingLayoutChanged(object sender, EventArgs e) {
			this.InvalidateAllParagraphs(InvalidationMode.Modified);
		}

		private void document_PageSizeChanged(object sender, EventArgs e) {
			this.InvalidateAllParagraphs(InvalidationMode.Modified);
		}

		private void document_LandscapeChanged(object sender, EventArgs e) {
			this.InvalidateAllParagraphs(InvalidationMode.Modified);
		}

		private void document_PageMarginsChanged(object sender, EventArgs e) {
			this.InvalidateAllParagraphs(InvalidationMode.Modified);
		}

		/// <summary>
		/// Font colour alone queues nothing for re-layout.
		/// </summary>
		private void document_FontColorChanged(object sender, EventArgs e) {
		}

		private void document_FontChanged(object sender, EventArgs e) {
			this.InvalidateAllParagraphs(InvalidationMode.Modified);
		}

		/// <summary>
		/// Gets the <see cref="Brinotro.DocumentModel.WordProcessorDocument"/> that the renderer represents
		/// </summary>
		public WordProcessorDocument Document { get { return this._document; } }

		/// <summary>
		/// Indicates whether the instance is initialized
		/// </summary>
		public virtual bool IsInitialized { get { return true; } }

		/// <summary>
		/// Each document event queues the paragraph with index 0. Update then runs at once unless
		/// updates are locked.
		/// </summary>
		private void document_ParagraphChanged(object sender, ParagraphEventArgs e) {
			this.InvalidateParagraph(e.Paragraph, new ParagraphChangeData(InvalidationMode.Modified));
		}

		private void document_ParagraphAdded(object sender, ParagraphEventArgs e) {
			this.InvalidateParagraph(e.Paragraph, new ParagraphChangeData(InvalidationMode.Added));
		}

		private void document_ParagraphRemoved(object sender, ParagraphEventArgs e) {
			this.InvalidateParagraph(e.Paragraph, new ParagraphChangeData(InvalidationMode.Removed));
		}

		/// <summary>
		/// Provides a means for derived types to add initialization code when the application assembles
		/// the renderer
		/// </summary>
		/// <param name="g">A <see cref="Graphics"/> object to which the document will be rendered</param>
		protected virtual void InitializeDocument(Graphics g) {
		}

		/// <summary>
		/// This is a counter rather than a flag, so nested LockUpdate/UnlockUpdate pairs work. Only
		/// the outermost unlock processes the queue.
		/// </summary>
		private int _updateLockCount = 0;
		/// <summary>
		/// Gets a value indicating whether the renderer has been locked to update
		/// </summary>
		public bool IsUpdatingLocked { get { return this._updateLockCount > 0; } }

		/// <summary>
		/// Locks the renderer to update
		/// </summary>
		/// <seealso cref="UnlockUpdate"/>
		public void LockUpdate() {
			this._updateLockCount++;
		}

		/// <summary>
		/// Unlocks the renderer to update.
		/// </summary>
		/// <seealso cref="LockUpdate"/>
		public void UnlockUpdate() {
			// Extra unlocks are ignored, so the count never goes negative. An unmatched
			// UnlockUpdate still calls Update.
			if (this._updateLockCount > 0) {
				this._updateLockCount--;
			}

			if (this._updateLockCount == 0) {
				this.Update();
			}
		}

		/// <summary>
		/// Invalidates all the paragraphs in the document for the specified invalidation mode
		/// </summary>
		/// <param name="mode">The mode to add a paragraph to the list of invalidated paragraphs</param>
		protected void InvalidateAllParagraphs(InvalidationMode mode) {
			// Walks the document's linked paragraph chain from First through NextParagraph. An
			// empty document queues nothing.
			for (Paragraph paragraph = this._document.Paragraphs.First; paragraph != null; paragraph = paragraph.NextParagraph) {
				this.InvalidateParagraph(paragraph, new ParagraphChangeData(mode));
			}
		}

		/// <summary>
		/// Invalidates a paragraph to update
		/// </summary>
		/// <param name="paragraph">The paragraph in the document to update</param>
		/// <param name="data">The data specifies the mode and index used to update the paragraph</param>
		protected void InvalidateParagraph(Paragraph paragraph, ParagraphChangeData data) {
			// The list keeps the processing order and the dictionary holds each paragraph's latest
			// change data. Every paragraph must be in both or in neither, because UpdateParagraph
			// reads the dictionary for any paragraph found in the list.
			if (!this._invalidatedParagraphs.Contains(paragraph)) {
				this._invalidatedParagraphs.Add(paragraph);
				this._invalidatedParagraphInfo.Add(paragraph, data);
				this.Update();
			} else {
				ParagraphChangeData changeData = this._invalidatedParagraphInfo[paragraph];
				// A paragraph already queued is not queued again. Its data is replaced only if the
				// mode differs or the new index is larger, so the last differing mode wins, except
				// that a paragraph not yet laid out stays Added when it is modified.
				if ((changeData.Mode != data.Mode && !(changeData.Mode == InvalidationMode.Added && data.Mode == InvalidationMode.Modified)) || changeData.Index < data.Index) {
					this._invalidatedParagraphInfo[paragraph] = data;
					this.Update();
				}
			}
		}

		/// <summary>
		/// Updates the renderer, processing all invalidated paragraphs.
		/// </summary>
		public virtual void Update() {
			if (!this.IsUpdatingLocked && this.IsInitialized) {
				// Always takes the head of the list. Each UpdateXxx override must end by calling
				// RemoveInvalidatedParagraph, or this loop never ends. If an update returns early
				// without removing its paragraph, the loop also spins.
				while (this._invalidatedParagraphs.Count > 0) {
					this.UpdateParagraph(this._invalidatedParagraphs[0]);
				}
			}
		}

		/// <summary>
		/// Updates a paragraph
		/// </summary>
		/// <param name="paragraph">The paragraph to update</param>
		protected void UpdateParagraph(Paragraph paragraph) {
			if (this.IsUpdatingLocked || !this.IsInitialized) {
				return;
			}

			// Update can re-enter while a paragraph is being handled, and by then the paragraph
			// may already be gone from the queue. This check stops that lookup from throwing.
			if (!this._invalidatedParagraphs.Contains(paragraph)) {
				return;
			}

			ParagraphChangeData data = this._invalidatedParagraphInfo[paragraph];
			if (paragraph is TextParagraph) {
				this.UpdateTextParagraph((TextParagraph)paragraph, data);
			} else if (paragraph is PageBreak) {
				this.UpdatePageBreak((PageBreak)paragraph, data);
			} else {
				// Paragraph types the renderer doesn't know are dropped from the queue so the
				// Update loop can move on.
				this.RemoveInvalidatedParagraph(paragraph);
			}
		}

		/// <summary>
		/// Updates a page break
		/// </summary>
		/// <param name="pageBreak">The <see cref="Brinotro.DocumentModel.PageBreak"/> to update</param>
		/// <param name="data">Update data</param>
		protected virtual void UpdatePageBreak(PageBreak pageBreak, ParagraphChangeData data) {
			this.RemoveInvalidatedParagraph(pageBreak);
		}

		/// <summary>
		/// Updates a text paragraph
		/// </summary>
		/// <param name="textParagraph">The <see cref="Brinotro.DocumentModel.TextParagraph"/> to update</param>
		/// <param name="data">Update data</param>
		protected virtual void UpdateTextParagraph(TextParagraph textParagraph, ParagraphChangeData data) {
			this.RemoveInvalidatedParagraph(textParagraph);
		}

		/// <summary>
		/// Removes the paragraph from the list of invalidated paragraphs
		/// </summary>
		/// <param name="paragraph">The paragraph to remove</param>
		protected void RemoveInvalidatedParagraph(Paragraph paragraph) {
			if (this._invalidatedParagraphs.Contains(paragraph)) {
				this._invalidatedParagraphs.Remove(paragraph);
				if (this._invalidatedParagraphInfo.ContainsKey(paragraph)) {
					this._invalidatedParagraphInfo.Remove(paragraph);
				}
				// FinalizeUpdate fires once each time the queue becomes empty, inside the removal
				// of the last paragraph.
				if (this._invalidatedParagraphs.Count == 0) {
					this.FinalizeUpdate();
				}
			}
		}

		/// <summary>
		/// For derived types, creates an opportunity to finalize updates to the renderer when the
		/// list of invalidated paragraphs is reduced to zero
		/// </summary>
		protected virtual void FinalizeUpdate() {
		}

		/// <summary>
		/// Renders the document to a <see cref="Graphics"/> object for a specified clipping region and origin offset
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> object to which the document will be rendered</param>
		/// <param name="clippingRectangle">The clipping region for rendering</param>
		/// <param name="ptOffset">The origin offset for rendering</param>
		public virtual void Render(Graphics g, Rectangle clippingRectangle, Point ptOffset) {
		}

		#region IDisposable Members

		/// <summary>
		/// Releases the resources used by the renderer
		/// </summary>
		public virtual void Dispose() {
			// Handlers are removed with new delegates for the same methods, which matches the
			// subscriptions made in the constructor. After Dispose, Document is null.
			if (this._document != null) {
				this._document.ParagraphAdded -= new ParagraphEventHandler(this.document_ParagraphAdded);
				this._document.ParagraphRemoved -= new ParagraphEventHandler(this.document_ParagraphRemoved);
				this._document.ParagraphChanged -= new ParagraphEventHandler(this.document_ParagraphChanged);

				this._document.FontChanged -= new EventHandler(this.document_FontChanged);
				this._document.FontColorChanged -= new EventHandler(this.document_FontColorChanged);
				this._document.PageMarginsChanged -= new EventHandler(this.document_PageMarginsChanged);
				this._document.LandscapeChanged -= new EventHandler(this.document_LandscapeChanged);
				this._document.PageSizeChanged -= new EventHandler(this.document_PageSizeChanged);
				this._document.NumberingLayoutChanged -= new EventHandler(this.document_NumberingLayoutChanged);
			}
			this._document = null;
		}

		#endregion
	}
}
