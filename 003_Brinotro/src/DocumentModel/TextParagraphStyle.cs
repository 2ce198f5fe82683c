/*
 * Holds the formatting of one paragraph and reports every edit through a two-phase event pair. The
 * formatting covers spacing, margins, padding, indent, alignment, bullets and numbering, outline
 * level, line spacing, border and a default character style. Each setter and each CopyFrom first
 * raises Changing, which subscribers can veto, and only then stores values and raises Changed;
 * both events carry flags naming the attributes involved. The constructor subscribes to the owned
 * Border and CharacterStyleOverride objects, so edits made directly on them surface as this
 * style's own Changing and Changed events. Clone and the copy constructor both build a fresh
 * default style and fill it through CopyFrom.
 */
using System;
using System.ComponentModel;

namespace Brinotro.DocumentModel
{
	// Used to specify paragraph styling
	public class TextParagraphStyle : ICloneable<TextParagraphStyle>
	{
		float _spaceBefore;
		float _spaceAfter;
		ParagraphPadding _padding = new ParagraphPadding();
		float _marginLeft;
		float _marginRight;
		ParagraphIndentMode _indentMode;
		float _indent;
		BulletsAndNumberingStyle _bulletStyle;
		/// <summary>
		/// Starts at 1 because the OutlineLevel setter rejects anything lower.
		/// </summary>
		int _outlineLevel = 1;
		bool _resetNumbering;
		bool _fullNumbering;
		LineSpacingMode _lineSpacing;
		/// <summary>
		/// Border and character style are objects with events of their own; the constructor wires
		/// them up, and their setters move that wiring when the instance is replaced.
		/// </summary>
		Border _border = new Border();
		CharacterStyleOverride _characterStyle = new CharacterStyleOverride();
		ParagraphAlignment _horzAlignment = ParagraphAlignment.Left;

		public TextParagraphStyle()
		{
			// Border edits are relayed with only the Border flag and no character flags, and a
			// veto from this style's listeners is passed back by setting Cancel on the border's
			// event args.
			_border.Changing += new CancelEventHandler(border_Changing);
			_border.Changed += new EventHandler(border_Changed);

			// Character-style edits are relayed with the CharacterStyle flag plus whichever
			// character attributes the override reports, so listeners can tell, say, a font size
			// change from a colour change.
			_characterStyle.Changing += new CancelCharacterStyleOverrideEventHandler(characterStyle_Changing);
			_characterStyle.Changed += new CharacterStyleOverrideEventHandler(characterStyle_Changed);
		}

		/// <summary>
		/// Chaining to this() first installs the Border and character style subscriptions before
		/// CopyFrom writes into those objects.
		/// </summary>
		public TextParagraphStyle(TextParagraphStyle copyFrom) : this()
		{
			CopyFrom(copyFrom);
		}

		private void border_Changing(object sender, CancelEventArgs e)
		{
			// OnChanging returns true to allow the change, so its result is negated into Cancel.
			e.Cancel = !OnChanging(TextParagraphStyleAttributes.Border, CharacterStyleAttributes.None);
		}

		private void border_Changed(object sender, EventArgs e)
		{
			OnChanged(TextParagraphStyleAttributes.Border, CharacterStyleAttributes.None);
		}

		private void characterStyle_Changed(object sender, CharacterStyleOverrideEventArgs e)
		{
			OnChanged(TextParagraphStyleAttributes.CharacterStyle, e.CharacterStyleAttributes);
		}

		private void characterStyle_Changing(object sender, CancelCharacterStyleOverrideEventArgs e)
		{
			e.Cancel = !OnChanging(TextParagraphStyleAttributes.CharacterStyle, e.CharacterStyleAttributes);
		}

		/// <summary>
		/// Subscribers can block a pending edit by setting Cancel on the args; the paragraph and
		/// character flags say which attributes are about to change.
		/// </summary>
		public event CancelTextParagraphStyleEventHandler Changing;

		/// <summary>
		/// Returns true when the change may go ahead. With no subscribers it always allows;
		/// otherwise it raises Changing with Cancel initially false and allows only if Cancel is
		/// still false afterwards. Every setter and CopyFrom calls this before touching a field.
		/// </summary>
		protected virtual bool OnChanging(TextParagraphStyleAttributes styleAttributes, CharacterStyleAttributes charAttributes)
		{
			if (Changing != null)
			{
				CancelTextParagraphStyleEventArgs args = new CancelTextParagraphStyleEventArgs(this, styleAttributes, charAttributes, false);
				// Handlers run in subscription order and share one args object, so a later handler
				// can clear a Cancel set by an earlier one.
				Changing(this, args);
				return !args.Cancel;
			}
			else
				return true;
		}

		public event TextParagraphStyleEventHandler Changed;

		/// <summary>
		/// Raised only after values have been stored, with the same flags that were passed to
		/// OnChanging for that edit.
		/// </summary>
		protected virtual void OnChanged(TextParagraphStyleAttributes styleAttributes, CharacterStyleAttributes charAttributes)
		{
			if (Changed != null)
				Changed(this, new TextParagraphStyleEventArgs(this, styleAttributes, charAttributes));
		}

		/// <summary>
		/// Copies every paragraph attribute and every character attribute.
		/// </summary>
		public void CopyFrom(TextParagraphStyle style)
		{
			CopyFrom(style, TextParagraphStyleAttributes.All);
		}

		public void CopyFrom(TextParagraphStyle style, TextParagraphStyleAttributes styleAttributes)
		{
			CopyFrom(style, styleAttributes, CharacterStyleAttributes.All);
		}

		/// <summary>
		/// Copies only the attributes whose flags are set; for example, MarginLeft | Indent copies
		/// those two fields and leaves the rest untouched. A single Changing is raised for the
		/// whole flag set before anything is copied, and a single Changed after. A veto copies
		/// nothing and raises no Changed. Paragraph fields are written directly, bypassing the
		/// setters' equality checks and per-field events.
		/// </summary>
		public void CopyFrom(TextParagraphStyle style, TextParagraphStyleAttributes styleAttributes, CharacterStyleAttributes charAttributes)
		{
			if (OnChanging(styleAttributes, charAttributes))
			{
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.BulletStyle))
					_bulletStyle = style._bulletStyle;
				// Character attributes are assigned one by one onto the existing override rather
				// than replacing it, so the subscription made in the constructor stays attached;
				// charAttributes is consulted only when the CharacterStyle flag is set.
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.CharacterStyle))
				{
					if (WPEnumHelper.FlagIsSet(charAttributes, CharacterStyleAttributes.BackgroundColor))
						_characterStyle.BackgroundColor = style._characterStyle.BackgroundColor;
					if (WPEnumHelper.FlagIsSet(charAttributes, CharacterStyleAttributes.FontBold))
						_characterStyle.FontBold = style._characterStyle.FontBold;
					if (WPEnumHelper.FlagIsSet(charAttributes, CharacterStyleAttributes.FontColor))
						_characterStyle.FontColor = style._characterStyle.FontColor;
					if (WPEnumHelper.FlagIsSet(charAttributes, CharacterStyleAttributes.FontFamily))
						_characterStyle.FontFamily = style._characterStyle.FontFamily;
					if (WPEnumHelper.FlagIsSet(charAttributes, CharacterStyleAttributes.FontItalic))
						_characterStyle.FontItalic = style._characterStyle.FontItalic;
					if (WPEnumHelper.FlagIsSet(charAttributes, CharacterStyleAttributes.FontSize))
						_characterStyle.FontSize = style._characterStyle.FontSize;
					if (WPEnumHelper.FlagIsSet(charAttributes, CharacterStyleAttributes.FontStrikeout))
						_characterStyle.FontStrikeout = style._characterStyle.FontStrikeout;
					if (WPEnumHelper.FlagIsSet(charAttributes, CharacterStyleAttributes.FontUnderline))
						_characterStyle.FontUnderline = style._characterStyle.FontUnderline;
				}
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.FullNumbering))
					_fullNumbering = style._fullNumbering;
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.HorizontalAlignment))
					_horzAlignment = style._horzAlignment;
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.Indent))
					_indent = style._indent;
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.IndentMode))
					_indentMode = style._indentMode;
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.LineSpacing))
					_lineSpacing = style._lineSpacing;
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.MarginLeft))
					_marginLeft = style._marginLeft;
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.MarginRight))
					_marginRight = style._marginRight;
				// Padding is assigned from the source's field as it stands, unlike the border,
				// which is copied into this style's own instance.
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.Padding))
					_padding = style._padding;
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.OutlineLevel))
					_outlineLevel = style._outlineLevel;
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.ResetNumbering))
					_resetNumbering = style._resetNumbering;
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.SpaceAfter))
					_spaceAfter = style._spaceAfter;
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.SpaceBefore))
					_spaceBefore = style._spaceBefore;
				// Border goes through its own CopyFrom so this style keeps its own Border object
				// and the event subscriptions on it.
				if (WPEnumHelper.FlagIsSet(styleAttributes, TextParagraphStyleAttributes.Border))
					_border.CopyFrom(style.Border);

				// Raised whenever the veto check passed, even if every copied value equalled the
				// old one.
				OnChanged(styleAttributes, charAttributes);
			}
		}

		// Default formatting of characters in paragraph
		public CharacterStyleOverride DefaultCharacterStyle
		{
			get { return _characterStyle; }
			set
			{
				// Replaces the reference, and the forwarding of its changes moves to the new object.
				// Listeners are told that all character attributes changed.
				if (_characterStyle != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.CharacterStyle, CharacterStyleAttributes.All))
					{
						// Unsubscribing before the reference is swapped stops the old override
						// from still relaying its edits into this style.
						_characterStyle.Changing -= new CancelCharacterStyleOverrideEventHandler(characterStyle_Changing);
						_characterStyle.Changed -= new CharacterStyleOverrideEventHandler(characterStyle_Changed);
						_characterStyle = value;
						_characterStyle.Changing += new CancelCharacterStyleOverrideEventHandler(characterStyle_Changing);
						_characterStyle.Changed += new CharacterStyleOverrideEventHandler(characterStyle_Changed);
						OnChanged(TextParagraphStyleAttributes.CharacterStyle, CharacterStyleAttributes.All);
					}
				}
			}
		}

		// Horizontal alignment (justification, etc.)
		public ParagraphAlignment HorizontalAlignment
		{
			get { return _horzAlignment; }
			set
			{
				// Same pattern as the other simple setters: an equal value returns without raising
				// any event, and a vetoed change leaves the field as it was.
				if (_horzAlignment != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.HorizontalAlignment, CharacterStyleAttributes.None))
					{
						_horzAlignment = value;
						OnChanged(TextParagraphStyleAttributes.HorizontalAlignment, CharacterStyleAttributes.None);
					}
				}
			}
		}

		// Space before and after paragraph
		public float SpaceBefore
		{
			get { return _spaceBefore; }
			set
			{
				// Floats are compared with exact equality and no tolerance, so any numerically
				// different value counts as a change and raises both events.
				if (_spaceBefore != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.SpaceBefore, CharacterStyleAttributes.None))
					{
						_spaceBefore = value;
						OnChanged(TextParagraphStyleAttributes.SpaceBefore, CharacterStyleAttributes.None);
					}
				}
			}
		}

		public float SpaceAfter
		{
			get { return _spaceAfter; }
			set
			{
				if (_spaceAfter != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.SpaceAfter, CharacterStyleAttributes.None))
					{
						_spaceAfter = value;
						OnChanged(TextParagraphStyleAttributes.SpaceAfter, CharacterStyleAttributes.None);
					}
				}
			}
		}

		// Paragraph margin
		public float MarginLeft
		{
			get { return _marginLeft; }
			set
			{
				if (_marginLeft != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.MarginLeft, CharacterStyleAttributes.None))
					{
						_marginLeft = value;
						OnChanged(TextParagraphStyleAttributes.MarginLeft, CharacterStyleAttributes.None);
					}
				}
			}
		}

		public float MarginRight
		{
			get { return _marginRight; }
			set
			{
				if (_marginRight != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.MarginRight, CharacterStyleAttributes.None))
					{
						_marginRight = value;
						OnChanged(TextParagraphStyleAttributes.MarginRight, CharacterStyleAttributes.None);
					}
				}
			}
		}

		// Paragraph padding
		public ParagraphPadding Padding
		{
			get { return _padding; }
			set
			{
				if (_padding != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.Padding, CharacterStyleAttributes.None))
					{
						_padding = value;
						OnChanged(TextParagraphStyleAttributes.Padding, CharacterStyleAttributes.None);
					}
				}
			}
		}

		// Bulleted/numbered paragraph style
		public BulletsAndNumberingStyle BulletStyle
		{
			get { return _bulletStyle; }
			set
			{
				if (_bulletStyle != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.BulletStyle, CharacterStyleAttributes.None))
					{
						_bulletStyle = value;
						OnChanged(TextParagraphStyleAttributes.BulletStyle, CharacterStyleAttributes.None);
					}
				}
			}
		}

		// Paragraph outline level (1 or greater)
		public int OutlineLevel
		{
			get { return _outlineLevel; }
			set
			{
				// The range check runs before the equality test and before Changing, so 0 or a
				// negative value throws without any event being raised.
				if (value < 1)
					throw new ArgumentOutOfRangeException("OutlineLevel cannot be less than 1");

				if (_outlineLevel != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.OutlineLevel, CharacterStyleAttributes.None))
					{
						_outlineLevel = value;
						OnChanged(TextParagraphStyleAttributes.OutlineLevel, CharacterStyleAttributes.None);
					}
				}
			}
		}

		public bool ResetNumbering
		{
			get { return _resetNumbering; }
			set
			{
				if (_resetNumbering != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.ResetNumbering, CharacterStyleAttributes.None))
					{
						_resetNumbering = value;
						OnChanged(TextParagraphStyleAttributes.ResetNumbering, CharacterStyleAttributes.None);
					}
				}
			}
		}

		// For paragraphs that are numbered, whether it's numbered according to outline level
		// This is only necessary for top-level paragraphs
		public bool FullNumbering
		{
			get { return _fullNumbering; }
			set
			{
				if (_fullNumbering != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.FullNumbering, CharacterStyleAttributes.None))
					{
						_fullNumbering = value;
						OnChanged(TextParagraphStyleAttributes.FullNumbering, CharacterStyleAttributes.None);
					}
				}
			}
		}

		/// <summary>
		/// Derived from BulletStyle and raises no events of its own. Numbering and HiddenNumbering
		/// both count as numbered, while Bullets counts only as bulleted, so IsNumbered and
		/// IsBulleted are never both true.
		/// </summary>
		public bool IsNumbered
		{
			get { return _bulletStyle == BulletsAndNumberingStyle.HiddenNumbering || _bulletStyle == BulletsAndNumberingStyle.Numbering; }
		}

		public bool IsBulleted
		{
			get { return _bulletStyle == BulletsAndNumberingStyle.Bullets; }
		}

		// Paragraph indent mode, indent, outdent
		public ParagraphIndentMode IndentMode
		{
			get { return _indentMode; }
			set
			{
				if (_indentMode != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.IndentMode, CharacterStyleAttributes.None))
					{
						_indentMode = value;
						OnChanged(TextParagraphStyleAttributes.IndentMode, CharacterStyleAttributes.None);
					}
				}
			}
		}

		public float Indent
		{
			get { return _indent; }
			set
			{
				if (_indent != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.Indent, CharacterStyleAttributes.None))
					{
						_indent = value;
						OnChanged(TextParagraphStyleAttributes.Indent, CharacterStyleAttributes.None);
					}
				}
			}
		}

		public LineSpacingMode LineSpacing
		{
			get { return _lineSpacing; }
			set
			{
				if (_lineSpacing != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.LineSpacing, CharacterStyleAttributes.None))
					{
						_lineSpacing = value;
						OnChanged(TextParagraphStyleAttributes.LineSpacing, CharacterStyleAttributes.None);
					}
				}
			}
		}

		/// <summary>
		/// Unlike the other setters, replacing the border swaps event subscriptions as well as the
		/// stored reference.
		/// </summary>
		public Border Border
		{
			get { return _border; }
			set
			{
				if (_border != value)
				{
					if (OnChanging(TextParagraphStyleAttributes.Border, CharacterStyleAttributes.None))
					{
						// The old border's handlers are removed first so edits to a discarded
						// border no longer reach this style's listeners.
						if (_border != null)
						{
							_border.Changed -= new EventHandler(border_Changed);
							_border.Changing -= new CancelEventHandler(border_Changing);
						}

						_border = value;
						// Subscribing to the new border keeps later direct edits on it flowing
						// into this style's Changing and Changed events.
						_border.Changed += new EventHandler(border_Changed);
						_border.Changing += new CancelEventHandler(border_Changing);
						OnChanged(TextParagraphStyleAttributes.Border, CharacterStyleAttributes.None);
					}
				}
			}
		}

		/// <summary>
		/// The new style has no subscribers yet, so its OnChanging always allows and the full copy
		/// goes through. The clone holds its own Border and CharacterStyleOverride objects, filled
		/// with copied values.
		/// </summary>
		public TextParagraphStyle Clone()
		{
			TextParagraphStyle newStyle = new TextParagraphStyle();
			newStyle.CopyFrom(this);
			return newStyle;
		}
	}
}
