using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows;
using System.Text;
using System.Text.RegularExpressions;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Holds text in a StringBuilder plus character style assignments whose ranges index into it.
	/// Every edit asks OnChanging first and does nothing if that refuses; a completed edit ends
	/// with OnChanged.
	/// </summary>
	public class TextParagraph : Paragraph, ICloneable<TextParagraph>
	{
		/// <summary>
		/// Creates a new TextParagraph with no text.
		/// </summary>
		public TextParagraph() : this("")
		{
		}
		
		/// <summary>
		/// Creates a new TextParagraph which is a copy of model with no text.
		/// </summary>
		public TextParagraph(TextParagraph model) : this(model, "")
		{
		}
		
		/// <summary>
		/// Creates a new TextParagraph with text that is the same as text.
		/// </summary>
		public TextParagraph(string text) : this(null, text)
		{
		}

		/// <summary>
		/// Creates a new TextParagraph which is a copy of model, with text that is the same as text.
		/// </summary>
		public TextParagraph(TextParagraph model, string text)
		{			
			// With no model the paragraph keeps the TextParagraphStyle from its field initializer.
			// With a model, only the style is taken, not its text or character styles.
			if (model != null)
			{
				_style = model.Style.Clone();
			}
			_text = new StringBuilder(text);

			// Style edits go through this paragraph's veto and change notification, on the style
			// object held at construction.
			_style.Changing += new CancelTextParagraphStyleEventHandler(style_Changing);
			_style.Changed += new TextParagraphStyleEventHandler(style_Changed);
		}

		#region Event handlers
		private void style_Changed(object sender, TextParagraphStyleEventArgs e)
		{
			OnChanged();
		}
		private void style_Changing(object sender, CancelTextParagraphStyleEventArgs e)
		{
			e.Cancel = !OnChanging();
		}
		#endregion

		/// <summary>
		/// Returns the cumulative LinkedList of CharacterStyleAssignments for one paragraph.
		/// </summary>
		public LinkedList<CharacterStyleAssignment> GetStyleAssignments()
		{
			// The list is new, so adding or removing nodes leaves the paragraph's own list
			// unchanged.
			return new LinkedList<CharacterStyleAssignment>(_characterStyles);
		}
		/// <summary>
		/// Gets or sets the Style of this TextParagraph.
		/// </summary>
		public TextParagraphStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				// Style edits go through this paragraph's veto and change notification, so the
				// handlers move from the old style object to the new one.
				_style.Changing -= new CancelTextParagraphStyleEventHandler(style_Changing);
				_style.Changed -= new TextParagraphStyleEventHandler(style_Changed);
				_style = value;
				_style.Changing += new CancelTextParagraphStyleEventHandler(style_Changing);
				_style.Changed += new TextParagraphStyleEventHandler(style_Changed);
			}
		}

		/// <summary>
		/// Returns numbering text with periods after each number up to and including the paragraph.
		/// </summary>
		public string NumberingText
		{
			get
			{
				if (Document != null)
				{
					return Document.GetParagraphOutlineNumber(this, Style.FullNumbering);
				}
				return "";
			}
		}

		/// <summary>
		/// Gets or sets the text of this TextParagraph.
		/// </summary>
		public string Text
		{
			get
			{
				return _text.ToString();
			}
			set
			{
				// Setting the same text, or a refused change, does nothing.
				if (_text.ToString() != value && OnChanging())
				{
					_text = new StringBuilder(value);
					// Clips ranges to end at Length. For new text "abc", a range (1, 5) becomes
					// (1, 2) and one starting at 3 is dropped. Empty text drops every range.
					TruncateStyleRanges(_text.Length);
					// A line break anywhere in the new text splits this paragraph there.
					CheckForParagraphBreaks();
					OnChanged();
				}
			}
		}

		/// <summary>
		/// Gets the length of this TextParagraph (the same as the length of Text).
		/// </summary>
		public override int Length
		{
			get
			{
				return _text.Length;
			}
		}

		/// <summary>
		/// Inserts s into the paragraph at index. Returns true on success.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if index is not a valid position in the string.</exception>
		public bool Insert(string s, int index)
		{
			return Insert(s, index, null);
		}

		/// <summary>
		/// Inserts c into the paragraph at index. Returns true on success.
		/// </summary> <exception cref="ArgumentOutOfRangeException">Thrown if index is not a valid position in the string.
		/// </exception>
		public bool Insert(char c, int index)
		{
			return Insert(c.ToString(), index);
		}

		/// <summary>
		/// Inserts c into the paragraph at index, and gives the inserted string the specified CharacterStyle. Returns true
		/// on success.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if index is not a valid position in the string.</exception>
		public bool Insert(char c, int index, CharacterStyleOverride style)
		{
			return Insert(c.ToString(), index, style);
		}
		
		/// <summary>
		/// Inserts s into the paragraph at index, and gives the inserted string the specified CharacterStyle. Returns true
		/// on success.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if index is not a valid position in the string.</exception>
		public bool Insert(string s, int index, CharacterStyleOverride style)
		{
			// index may equal Length, which appends.
			if (index < 0 || index > _text.Length)
			{
				throw new ArgumentOutOfRangeException("The index is invalid.");
			}

			if (!OnChanging())
			{
				return false;
			}

			_text.Insert(index, s);
			
			// Ranges are shifted before the new style is added, so the new assignment at index is
			// not itself shifted.
			AdjustStyleRanges(index, s.Length);

			if (style != null)
			{
				// ApplyCharacterStyle asks OnChanging again. If that refuses, the text stays
				// inserted without this style.
				ApplyCharacterStyle(new CharacterRange(index, s.Length), style);
			}

			CheckForParagraphBreaks();

			OnChanged();

			return true;
		}

		/// <summary>
		/// For All in range, replaces with s. Returns true
		/// on success.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if index is not a valid position in the string.</exception>
		public bool Replace(CharacterRange range, string s)
		{
			if (range.First < 0 || range.First + range.Length > _text.Length)
			{
				throw new ArgumentOutOfRangeException("The range is invalid.");
			}

			if (!OnChanging())
			{
				return false;
			}

			_text.Remove(range.First, range.Length);

			_text.Insert(range.First, s);
			
			// dif is how much the text grows. Replacing (2, 3) with "ab" gives dif -1 and startAt
			// 4. Replacing it with "abcd" gives dif 1 and startAt 5, where a style that starts
			// there moves with the text after the replaced range.
			int dif = s.Length - range.Length;
			AdjustStyleRanges(range.First + range.Length + Math.Min(dif, 0), dif, dif > 0);
			CheckForParagraphBreaks();

			OnChanged();

			return true;
		}

		/// <summary>
		/// Clears the paragraph. Returns true on success.
		/// </summary>
		public bool Clear()
		{
			return Clear(0);
		}

		/// <summary>
		/// Clears the paragraph from startAt to the end. Returns true on success.
		/// </summary>
		public bool Clear(int startAt)
		{
			return Clear(startAt, Length - startAt);
		}

		/// <summary>
		/// Clears the paragraph from startAt for length length. Returns true on success.
		/// </summary>
		public bool Clear(int startAt, int length)
		{
			return Clear(new CharacterRange(startAt, length));
		}

		/// <summary>
		/// Clears the paragraph in the range specified. Returns true on success.
		/// </summary>
		public bool Clear(CharacterRange range)
		{
			// A negative length returns true without changing anything or raising events.
			// Clear(startAt) with startAt past the end produces one.
			if (range.Length < 0)
			{
				// still valid calls, silent return.
				return true;
			}

			if (OnChanging())
			{
				// StringBuilder.Remove throws ArgumentOutOfRangeException if the range runs
				// outside the text.
				_text.Remove(range.First, range.Length);

				AdjustStyleRanges(range.First, -range.Length);

				OnChanged();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Joins another paragraph together with this paragraph. The other paragraph is removed. Returns
		/// true on success.
		/// </summary>
		public bool Join(TextParagraph paragraph)
		{
			if (!OnChanging())
			{
				return false;
			}

			if (paragraph._text.Length > 0)
			{
				foreach (CharacterStyleAssignment assig in paragraph._characterStyles)
				{
					// Styles are offset by this.Length while it is still the old length. Appending
					// first would push them past the joined text.
					ApplyCharacterStyle(new CharacterRange(this.Length + assig.Range.First, assig.Range.Length), assig.Style);
				}
				_text.Append(paragraph._text.ToString());
			}

			OnChanged();

			// Removal follows OnChanged, so change handlers still see the other paragraph in List.
			List.Remove(paragraph);

			return true;
		}

		/// <summary>
		/// Splits the paragraph into 2 paragraphs at index, and returns the new paragraph. Returns null
		/// on failure.
		/// </summary>
		public TextParagraph Split(int index)
		{
			// Only the upper bound is checked here; a negative index fails later in Substring.
			// index == Length yields an empty new paragraph.
			if (index > Length)
			{
				throw new ArgumentOutOfRangeException("index is out of range");
			}

			if (OnChanging())
			{
				TextParagraph newPar = new TextParagraph(this);
				// The tail is copied before it is removed from this paragraph.
				newPar._text.Append(_text.ToString().Substring(index));

				_text.Remove(index, _text.Length - index);

				// Assignments at or after index move to the new paragraph, shifted back by index.
				// An assignment straddling index gives its tail from 0. With index 5, (3, 4) gives
				// the new paragraph (0, 2), and (6, 2) gives it (1, 2).
				foreach (CharacterStyleAssignment assig in _characterStyles)
				{
					if (assig.Range.First >= index)
					{
						newPar.ApplyCharacterStyle(
							new CharacterRange(assig.Range.First - index, assig.Range.Length),
							assig.Style);
					}
					else if (assig.Range.First + assig.Range.Length > index)
					{
						// ends in the middle
						newPar.ApplyCharacterStyle(new CharacterRange(0, (assig.Range.First + assig.Range.Length) - index),
							assig.Style);
					}
				}

				// Runs after the copy loop, which still needs the untruncated ranges. Here (3, 4)
				// is left as (3, 2).
				TruncateStyleRanges(index);

				List.AddAfter(this, newPar);
				// Text before the split point holds no break, so only the new paragraph is
				// scanned; this repeats until no break is left.
				newPar.CheckForParagraphBreaks();

				OnChanged();
				return newPar;
			}
			return null;
		}

		/// <summary>
		/// Checks to see if there is a paragraph break in the text.
		/// </summary>
		protected void CheckForParagraphBreaks()
		{
			// Matches CRLF as one break, or a lone CR or LF. Only the first match is handled here;
			// the rest are handled through Split on the new paragraph.
			Regex paraExpr = new Regex(@"(\r\n|\r(?!\n)|(?!\r)\n)");
			Match m = paraExpr.Match(Text);
			if (m.Success)
			{
				// The break characters are removed before splitting, so neither paragraph keeps
				// them: "ab\r\ncd" becomes "ab" and "cd".
				Clear(m.Index, m.Length);
				Split(m.Index);
			}
		}

		/// <summary>
		/// Adjusts all the character styles to factor in for adding text, or for removing -amount
		/// characters at startAt.
		/// </summary>
		protected void AdjustStyleRanges(int startAt, int amount, bool moveRangesAtStart = false)
		{
			// Only ranges starting after startAt (or at it, with moveRangesAtStart) move. A range
			// that starts at startAt or reaches it changes length instead. With amount 2 at
			// startAt 2, (2, 3) becomes (2, 5) and (4, 1) becomes (6, 1). On removal each end of a
			// range before startAt stays, one after the removed text moves back, and one inside it
			// lands on startAt: removing 2 at 2 leaves (0, 2) as it is and makes (3, 3) (2, 2).
			LinkedListNode<CharacterStyleAssignment> node = _characterStyles.First;
			while (node != null)
			{
				CharacterRange range = node.Value.Range;
				if (amount < 0)
				{
					int end = range.First + range.Length;
					if (range.First > startAt)
						range.First = Math.Max(range.First + amount, startAt);
					if (end > startAt)
						end = Math.Max(end + amount, startAt);
					range.Length = end - range.First;
					node.Value.SetRange(range);
				}
				else if (range.First > startAt || (moveRangesAtStart && range.First == startAt))
				{
					range.First += amount;
					node.Value.SetRange(range);
				}
				else if (range.First + range.Length >= startAt)
				{
					range.Length += amount;
					node.Value.SetRange(range);
				}

				LinkedListNode<CharacterStyleAssignment> del = null;

				// Zero-length ranges are kept; only a negative length drops the assignment.
				if (node.Value.Range.Length < 0)
				{
					// no longer in range, delete it
					del = node;
				}

				// Advance before removing, so the walk continues from a node still in the list.
				node = node.Next;

				if (del != null)
				{
					_characterStyles.Remove(del);
				}
			}
		}

		/// <summary>
		/// Chops off all character styles after index (used when text is clearing the rest of the paragraph or
		/// when currently handling a paragraph break in another operation).
		/// </summary>
		protected void TruncateStyleRanges(int index)
		{
			// truncate the ranges to only include what's before index
			LinkedListNode<CharacterStyleAssignment> node = _characterStyles.First;
			// With index 4, (2, 5) becomes (2, 2) and (4, 1) is removed. Ranges ending at or
			// before index are untouched.
			while (node != null)
			{
				CharacterRange range = node.Value.Range;
				if (range.First >= index)
				{
					// the whole thing is now out of range, delete it
					LinkedListNode<CharacterStyleAssignment> delNode = node;
					node = node.Next;
					_characterStyles.Remove(delNode);
				}
				else
				{
					if (range.First + range.Length > index)
					{
						range.Length = index - range.First;
						node.Value.SetRange(range);
					}
					node = node.Next;
				}
			}
		}
		
		/// <summary>
		/// Returns the Character style the character at index. 
		/// </summary>
		public CharacterStyle CharacterStyleAt(int index)
		{
			// Layers, each overriding the one before: CharacterStyle defaults, the document's
			// default font, the paragraph's default character style, then assignments in list
			// order, so later ones win.
			CharacterStyle style = new CharacterStyle();
			if (Document != null)
			{
				// Each setter builds a test Font, so a combination that cannot be created throws
				// ArgumentException here.
				style.FontFamily = Document.DefaultFont.Name;
				style.FontSize = Document.DefaultFont.Size;
				style.FontBold = Document.DefaultFont.Bold;
				style.FontItalic = Document.DefaultFont.Italic;
				style.FontStrikeout = Document.DefaultFont.Strikeout;
				style.FontUnderline = Document.DefaultFont.Underline;
			}
			style.Override(Style.DefaultCharacterStyle);
			for (LinkedListNode<CharacterStyleAssignment> node = _characterStyles.First; node != null; node = node.Next)
			{
				if (CharacterRangeHelper.InRange(index, node.Value.Range))
				{
					style.Override(node.Value.Style);
				}
			}

			return style;
		}

		/// <summary>
		/// Finds all the style segments of paragraphs within the attribute collection.
		/// </summary>
		/// <param name="assignments">Collection to find segments within.</param>
		/// <param name="segments">Where the segments will be placed.</param>
		/// <param name="displayMode">Which styles will be found.</param>
		/// <param name="range">Range to get segments for in the paragraph.</param>
		protected void FindSegments(LinkedList<CharacterStyleAssignment> assignments,
			LinkedList<CharacterRangeStyleOverride> segments, StyleDisplayMode displayMode, CharacterRange range)
		{
			// find segments of paragraphs within and separate them in the collection

			for (LinkedListNode<CharacterStyleAssignment> paraNode = assignments.First; paraNode != null; paraNode = paraNode.Next)
			{
				// Each assignment splits every segment it overlaps into up to three pieces. The
				// parts before and after it keep the segment's style, and the overlap gets
				// style.Merge with the assignment's style. A segment (0, 10) around an assignment
				// (3, 4) gives (0, 3), the overlap, and a piece from the assignment's end to 10.
				CharacterStyleAssignment paraAssignment = paraNode.Value;
				// find segments in the paragraph assignment
				LinkedListNode<CharacterRangeStyleOverride> segNode = segments.First;
				while (segNode != null)
				{
					// Segments whose style lacks any of displayMode's flags are left whole.
					CharacterStyleOverride style = segNode.Value.Style;
					// check to see if the style only applies to other displayModes:
					if ((style.DisplayMode & displayMode) != displayMode)
					{
						segNode = segNode.Next;
						continue;
					}

					CharacterRange segRange = segNode.Value.Range;

					if (CharacterRangeHelper.Intersects(segRange, paraAssignment.Range))
					{
						// we need to split the segment into portions which intersect with the portions of the paragraph, and those that are
						// outside of the paragraph

						// check to see if this segment even applies...
						if (!CharacterRangeHelper.Intersects(
							CharacterRangeHelper.Intersection(segRange, paraAssignment.Range), range))
						{
							// nope, doesn't apply
							segNode = segNode.Next;
							continue;
						}

						// range only decides whether a segment is split. The pieces are not
						// clipped to it.
						CharacterRangeStyleOverride pre = null;
						CharacterRangeStyleOverride middle = null;
						CharacterRangeStyleOverride post = null;

						if (CharacterRangeHelper.Contains(segRange, paraAssignment.Range))
						{
							//|-------------------------Segment-------------------------|
							//  |-----Pre-----|    |-------Middle--------|  |------Post------|
							//						      |-Paragraph-|
							pre = new CharacterRangeStyleOverride(
								new CharacterRange(segRange.First, paraAssignment.Range.First - segRange.First), style);
							middle = new CharacterRangeStyleOverride(CharacterRangeHelper.Intersection(segRange, paraAssignment.Range),
								style.Merge(paraAssignment.Style));
							post = new CharacterRangeStyleOverride(
								new CharacterRange(CharacterRangeHelper.RangeEnd(paraAssignment.Range),
								CharacterRangeHelper.RangeEnd(segRange) - CharacterRangeHelper.RangeEnd(paraAssignment.Range)), style);
						}
						else if (CharacterRangeHelper.Contains(paraAssignment.Range, segRange))
						{
							//                    |------Segment-------|
							//             |--------Paragraph--------|
							middle = new CharacterRangeStyleOverride(
								CharacterRangeHelper.Intersection(paraAssignment.Range, segRange),
								style.Merge(paraAssignment.Style));
						}
						else if (CharacterRangeHelper.InRange(paraAssignment.Range.First, segRange))
						{
							//|------------Segment-----------|
							//              |----Paragraph-----|
							// splits into 2 segments, the part in the segment and the part not in the segment
							pre = new CharacterRangeStyleOverride(
								new CharacterRange(segRange.First, paraAssignment.Range.First - segRange.First), style);
							middle = new CharacterRangeStyleOverride(
								CharacterRangeHelper.Intersection(segRange, paraAssignment.Range),
								style.Merge(paraAssignment.Style));
						}
						else
						{
							//     |------------Segment-----------|
							//  |---------------Paragraph---------|
							// splits into 2 segments, the part in the Paragraph and the part not in the paragraph
							middle = new CharacterRangeStyleOverride(
								CharacterRangeHelper.Intersection(segRange, paraAssignment.Range),
								style.Merge(paraAssignment.Style));
							post = new CharacterRangeStyleOverride(
								new CharacterRange(CharacterRangeHelper.RangeEnd(paraAssignment.Range),
								CharacterRangeHelper.RangeEnd(segRange) - CharacterRangeHelper.RangeEnd(paraAssignment.Range)), style);
						}

						if (pre != null)
						{
							// Pieces go before the current node, so this walk does not revisit
							// them; the next assignment does.
							segments.AddBefore(segNode, pre);
						}

						if (middle != null)
						{
							segments.AddBefore(segNode, middle);
						}

						if (post != null)
						{
							segments.AddBefore(segNode, post);
						}

						LinkedListNode<CharacterRangeStyleOverride> nodeToRemove = segNode;
						segNode = segNode.Next;
						// remove this segment because it has been split into new ones
						segments.Remove(nodeToRemove);
					}
					else
					{
						segNode = segNode.Next;
					}
				}
			}
		}

		/// <summary>
		/// Gets the automatic character styles within this TextParagraph. Returns the LinkedList containing those
		/// styles.
		/// </summary>
		protected LinkedList<CharacterStyleAssignment> GetAutomaticCharacterStyles(StyleDisplayMode displayMode)
		{
			// Needs Document, since both sources come from it. Attribute styles cover the whole
			// paragraph; regex styles cover only their matches.
			LinkedList<CharacterStyleAssignment> re = new LinkedList<CharacterStyleAssignment>();

			foreach (string attr in this.Attributes.GetAttributeNames())
			{
				CharacterStyleOverride style = Document.AttributeCharacterStyles.GetStyle(attr, this.Attributes[attr]);
				if ((style.DisplayMode & displayMode) != displayMode)
				{
					continue;
				}
				// Attribute styles that override nothing are not added.
				if ((int)style.OverriddenAttributes() != 0)
				{
					re.AddLast(new CharacterStyleAssignment(new CharacterRange(0, Length), style));
				}
			}

			foreach (Regex exp in Document.CharacterStyleExpressions.RegexEntries)
			{
				// Matches are found in the current text on every call, so they follow edits
				// without being stored.
				MatchCollection matches = exp.Matches(Text);
				foreach (Match match in matches)
				{
					re.AddLast(new CharacterStyleAssignment(new CharacterRange(match.Index, match.Length),
						Document.CharacterStyleExpressions[exp]));
				}
			}

			return re;
		}

		/// <summary>
		/// Gets character segments within the TextParagraph.
		/// </summary>
		/// <param name="displayMode">The type of Character Styles to get.</param>
		public LinkedList<CharacterParagraphSegment> GetSegments(StyleDisplayMode displayMode)
		{
			return GetSegments(displayMode, new CharacterRange(0, _text.Length));
		}

		/// <summary>
		/// Gets character segments within the TextParagraph.
		/// </summary>
		/// <param name="displayMode">Type of CharacterStyles to get.</param>
		/// <param name="range">Range to get the segments within.</param>
		public LinkedList<CharacterParagraphSegment> GetSegments(StyleDisplayMode displayMode, CharacterRange range)
		{
			LinkedList<CharacterRangeStyleOverride> segments = new LinkedList<CharacterRangeStyleOverride>();
			// Starts from one segment over the whole text with the paragraph's default style.
			// Explicit assignments split it first, and automatic styles after that.
			segments.AddFirst(new CharacterRangeStyleOverride(
				new CharacterRange(0, _text.Length),
				_style.DefaultCharacterStyle));
			// applies the ranges of automatic paragraphs that were overridden by the range-specified one
			// to the ranges of automatic paragraphs on top of the range-specified one, effectively overriding
			// them, so that they won't show up
			FindSegments(_characterStyles, segments, displayMode, range);
			// applies ranges of character styles to the ranges of automatic character styles that fall under
			// the range-specified character style
			FindSegments(GetAutomaticCharacterStyles(displayMode), segments, displayMode, range);

			LinkedList<CharacterParagraphSegment> paraSegments = new LinkedList<CharacterParagraphSegment>();
			for (LinkedListNode<CharacterRangeStyleOverride> node = segments.First; node != null; node = node.Next)
			{
				paraSegments.AddLast(new CharacterParagraphSegment(this, node.Value.Style, node.Value.Range));
			}

			return paraSegments;
		}

		/// <summary>
		/// Gives the entire paragraph a CharacterStyle
		/// </summary>
		public void ApplyCharacterStyle(CharacterStyleOverride style)
		{
			ApplyCharacterStyle(new CharacterRange(0, Text.Length), style);
		}
		
		/// <summary>
		/// Gives characters within the specified range a CharacterStyle.
		/// </summary>
		public void ApplyCharacterStyle(CharacterRange characterRange, CharacterStyleOverride style)
		{
			if (OnChanging())
			{
				// The range is stored as given. New assignments go last, so in CharacterStyleAt
				// they override earlier ones.
				_characterStyles.AddLast(new CharacterStyleAssignment(characterRange, style));
				OnChanged();
			}
		}

		/// <summary>
		/// Makes a clone of this TextParagraph.
		/// </summary>
		public TextParagraph Clone()
		{
			TextParagraph para = new TextParagraph();

			// Unlike TextParagraph(model), this carries the text and every character style
			// assignment, each through its own Clone.
			para.Style = _style.Clone();
			para._text = new StringBuilder(_text.ToString());

			para._characterStyles = new LinkedList<CharacterStyleAssignment>();
			for (LinkedListNode<CharacterStyleAssignment> node = _characterStyles.First; node != null; node = node.Next)
			{
				// Each value gets a fresh node, because LinkedList rejects a node that already
				// belongs to another list.
				para._characterStyles.AddLast(new LinkedListNode<CharacterStyleAssignment>(node.Value.Clone()));
			}

			return para;
		}

		/// <summary>
		/// Text contained within the paragraph.
		/// </summary>
		private StringBuilder _text = null;

		/// <summary>
		/// List of character styles contained within the paragraph.
		/// </summary>
		private LinkedList<CharacterStyleAssignment> _characterStyles = new LinkedList<CharacterStyleAssignment>();

		/// <summary>
		/// TextParagraphStyle of this TextParagraph.
		/// </summary>
		private TextParagraphStyle _style = new TextParagraphStyle();
	}
}
