/*
 * Holds one run's character formatting and lets listeners veto or observe each change to it. Every
 * property setter does nothing when the value is unchanged; otherwise it asks OnChanging with that
 * one attribute flag, stores the value only if no handler cancels, and then raises OnChanged. The
 * font-related setters first build a trial Font through CheckFont, so an unusable combination
 * throws before any listener hears of it. Override layers a partial CharacterStyleOverride onto
 * the style through those same setters, GetOverride copies chosen attributes out the other way,
 * and ToFont turns the stored values into a GDI+ Font.
 */
using System;
using System.Drawing;

namespace Brinotro.DocumentModel
{
	public class CharacterStyle
	{
		public event CancelAttributeEventHandler<CharacterStyle, CharacterStyleAttributes> Changing;
		/// <summary>
		/// With no handlers attached the change is allowed. Every handler receives the same args
		/// object, so a later handler can set Cancel back to false and undo an earlier veto; the
		/// last value of Cancel decides.
		/// </summary>
		public bool OnChanging(CharacterStyleAttributes attributes)
		{
			if (Changing != null)
			{
				CancelAttributeEventArgs<CharacterStyle, CharacterStyleAttributes> e =
					new CancelAttributeEventArgs<CharacterStyle, CharacterStyleAttributes>(this, attributes, false);
				Changing(this, e);
				return !e.Cancel;
			}
			return true;
		}


		public event AttributeEventHandler<CharacterStyle, CharacterStyleAttributes> Changed;
		/// <summary>
		/// Raised only after the field holds the new value, so handlers can read the updated state
		/// from the sender.
		/// </summary>
		public void OnChanged(CharacterStyleAttributes attributes)
		{
			if (Changed != null)
			{													
				Changed(this, new AttributeEventArgs<CharacterStyle, CharacterStyleAttributes>(this, attributes));
			}
		}

		/// <summary>
		/// Overrides the CharacterStyle with the contents of another CharacterStyle.
		/// </summary>
		public void Override(CharacterStyleOverride styleOverride)
		{
			// A value counts as unset, and the current one is kept, when it is Color.Empty,
			// Default, null or a size of zero or less. Each assignment goes through its property
			// setter, so each can be vetoed on its own and raises its own events, and an invalid
			// font throws ArgumentException after the earlier attributes have already been
			// applied.
			if (styleOverride.BackgroundColor != Color.Empty)
			{
				BackgroundColor = styleOverride.BackgroundColor;
			}
			if (styleOverride.FontBold != OverridableBoolCharacterStyle.Default)
			{
				// The three-state value maps True to true and False to false, so an override can
				// turn bold off as well as on.
				FontBold = styleOverride.FontBold == OverridableBoolCharacterStyle.True;
			}
			if (styleOverride.FontColor != Color.Empty)
			{
				FontColor = styleOverride.FontColor;
			}
			if (styleOverride.FontFamily != null)
			{
				FontFamily = styleOverride.FontFamily;
			}
			if (styleOverride.FontItalic != OverridableBoolCharacterStyle.Default)
			{
				FontItalic = styleOverride.FontItalic == OverridableBoolCharacterStyle.True;
			}
			if (styleOverride.FontSize > 0f)
			{
				FontSize = styleOverride.FontSize;
			}
			if (styleOverride.FontStrikeout != OverridableBoolCharacterStyle.Default)
			{
				FontStrikeout = styleOverride.FontStrikeout == OverridableBoolCharacterStyle.True;
			}
			if (styleOverride.FontUnderline != OverridableBoolCharacterStyle.Default)
			{
				FontUnderline = styleOverride.FontUnderline == OverridableBoolCharacterStyle.True;
			}
			if (styleOverride.IsProtected != OverridableBoolCharacterStyle.Default)
			{
				IsProtected = styleOverride.IsProtected == OverridableBoolCharacterStyle.True;
			}
			if (styleOverride.WordBreakStyle != WordBreakStyles.Default)
			{
				WordBreakStyle = styleOverride.WordBreakStyle != WordBreakStyles.Default ?
					styleOverride.WordBreakStyle : WordBreakStyle;
			}
		}

		/// <summary>
		/// Returns the Character style containing the attributes specified.
		/// </summary>
		/// <param name="attributes">Attributes to put into the CharacterStyle.</param>
		public CharacterStyleOverride GetOverride(CharacterStyleAttributes attributes)
		{
			// Only attributes whose flag is set in attributes are copied; the rest keep the values
			// a new CharacterStyleOverride starts with.
			CharacterStyleOverride retVal = new CharacterStyleOverride();
			if (WPEnumHelper.FlagIsSet(attributes, CharacterStyleAttributes.BackgroundColor))
			{
				// A BackgroundColor of Color.Empty is copied as is, but Override treats Empty as
				// unset, so an empty background does not carry over when the result is applied to
				// another style.
				retVal.BackgroundColor = BackgroundColor;
			}
			if (WPEnumHelper.FlagIsSet(attributes, CharacterStyleAttributes.FontBold))
			{
				// Booleans become an explicit True or False, never Default, so the result always
				// overrides them. With FontBold false and the FontBold flag set, the override
				// holds False, and applying it to a bold style turns bold off.
				retVal.FontBold = FontBold ? OverridableBoolCharacterStyle.True : OverridableBoolCharacterStyle.False;
			}
			if (WPEnumHelper.FlagIsSet(attributes, CharacterStyleAttributes.FontColor))
			{
				retVal.FontColor = FontColor;
			}
			if (WPEnumHelper.FlagIsSet(attributes, CharacterStyleAttributes.FontFamily))
			{
				retVal.FontFamily = FontFamily;
			}
			if (WPEnumHelper.FlagIsSet(attributes, CharacterStyleAttributes.FontItalic))
			{
				retVal.FontItalic = FontItalic ? OverridableBoolCharacterStyle.True : OverridableBoolCharacterStyle.False;
			}
			if (WPEnumHelper.FlagIsSet(attributes, CharacterStyleAttributes.FontSize))
			{
				retVal.FontSize = FontSize;
			}
			if (WPEnumHelper.FlagIsSet(attributes, CharacterStyleAttributes.FontStrikeout))
			{
				retVal.FontStrikeout = FontStrikeout ? OverridableBoolCharacterStyle.True : OverridableBoolCharacterStyle.False;
			}
			if (WPEnumHelper.FlagIsSet(attributes, CharacterStyleAttributes.FontUnderline))
			{
				retVal.FontUnderline = FontUnderline ? OverridableBoolCharacterStyle.True : OverridableBoolCharacterStyle.False;
			}
			if (WPEnumHelper.FlagIsSet(attributes, CharacterStyleAttributes.Protected))
			{
				retVal.IsProtected = IsProtected ? OverridableBoolCharacterStyle.True : OverridableBoolCharacterStyle.False;
			}
			if (WPEnumHelper.FlagIsSet(attributes, CharacterStyleAttributes.WordBreakStyle))
			{
				retVal.WordBreakStyle = WordBreakStyle;
			}
			return retVal;
		}

		/// <summary>
		/// Gets or sets whether the text is bold.
		/// </summary>
		public bool FontBold
		{
			get
			{
				return _fontBold;
			}
			set
			{
				if (value != _fontBold)
				{
					// The check combines the proposed value with the other current attributes and
					// runs before OnChanging. An invalid combination therefore throws
					// ArgumentException, listeners are never asked, and the field stays unchanged.
					CheckFont(_fontFamily, _fontSize, value, _fontItalic, _fontUnderline, _fontStrikeout);
					// A veto leaves the field as it was and raises no Changed event.
					if (OnChanging(CharacterStyleAttributes.FontBold))
					{
						_fontBold = value;
						OnChanged(CharacterStyleAttributes.FontBold);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the text is italic.
		/// </summary>
		public bool FontItalic
		{
			get
			{
				return _fontItalic;
			}
			set
			{
				if (value != _fontItalic)
				{
					CheckFont(_fontFamily, _fontSize, _fontBold, value, _fontUnderline, _fontStrikeout);
					if (OnChanging(CharacterStyleAttributes.FontItalic))
					{
						_fontItalic = value;
						OnChanged(CharacterStyleAttributes.FontItalic);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the text is underlined.
		/// </summary>
		public bool FontUnderline
		{
			get
			{
				return _fontUnderline;
			}
			set
			{
				if (value != _fontUnderline)
				{
					CheckFont(_fontFamily, _fontSize, _fontBold, _fontItalic, value, _fontStrikeout);
					if (OnChanging(CharacterStyleAttributes.FontUnderline))
					{
						_fontUnderline = value;
						OnChanged(CharacterStyleAttributes.FontUnderline);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the text has strikeout.
		/// </summary>
		public bool FontStrikeout
		{
			get
			{
				return _fontStrikeout;
			}
			set
			{
				if (value != _fontStrikeout)
				{
					CheckFont(_fontFamily, _fontSize, _fontBold, _fontItalic, _fontUnderline, value);
					if (OnChanging(CharacterStyleAttributes.FontStrikeout))
					{
						_fontStrikeout = value;
						OnChanged(CharacterStyleAttributes.FontStrikeout);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the text size.
		/// </summary>
		public float FontSize
		{
			get
			{
				return _fontSize;
			}
			set
			{
				if (value != _fontSize)
				{
					CheckFont(_fontFamily, value, _fontBold, _fontItalic, _fontUnderline, _fontStrikeout);
					if (OnChanging(CharacterStyleAttributes.FontSize))
					{
						_fontSize = value;
						OnChanged(CharacterStyleAttributes.FontSize);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the font family.
		/// </summary>
		public string FontFamily
		{
			get
			{
				return _fontFamily;
			}
			set
			{
				// Strings are compared by value, so assigning an equal family name raises no
				// events.
				if (value != _fontFamily)
				{
					CheckFont(value, _fontSize, _fontBold, _fontItalic, _fontUnderline, _fontStrikeout);
					if (OnChanging(CharacterStyleAttributes.FontFamily))
					{
						_fontFamily = value;
						OnChanged(CharacterStyleAttributes.FontFamily);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the font color.
		/// </summary>
		public Color FontColor
		{
			get
			{
				return _fontColor;
			}
			set
			{
				// Colors need no font check, and the && short-circuits, so OnChanging runs only
				// for a real change.
				if (value != _fontColor && OnChanging(CharacterStyleAttributes.FontColor))
				{
					_fontColor = value;
					OnChanged(CharacterStyleAttributes.FontColor);
				}
			}
		}

		/// <summary>
		/// Gets or sets the color behind the text.
		/// </summary>
		public Color BackgroundColor
		{
			get
			{
				return _backgroundColor;
			}
			set
			{
				if (value != _backgroundColor && OnChanging(CharacterStyleAttributes.BackgroundColor))
				{
					_backgroundColor = value;
					OnChanged(CharacterStyleAttributes.BackgroundColor);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether text is protected from editing (text is not displayed when protected is true).
		/// </summary>
		public bool IsProtected
		{
			get
			{
				return _isProtected;
			}
			set
			{
				// Nothing is validated here. Listeners receive the Protected flag rather than a
				// flag named after the property.
				if (value != _isProtected && OnChanging(CharacterStyleAttributes.Protected))
				{
					_isProtected = value;
					OnChanged(CharacterStyleAttributes.Protected);
				}
			}
		}

		/// <summary>
		/// Gets or sets the style of word breaks used in the text.
		/// </summary>
		public WordBreakStyles WordBreakStyle
		{
			get
			{
				return _wordBreakStyle;
			}
			set
			{
				if (value != _wordBreakStyle && OnChanging(CharacterStyleAttributes.WordBreakStyle))
				{
					_wordBreakStyle = value;
					OnChanged(CharacterStyleAttributes.WordBreakStyle);
				}
			}
		}
		
		private void CheckFont(string family, float size, bool bold, bool italic, bool underline, bool strikeout)
		{
			// Builds the same FontStyle flags as ToFont, but from the proposed values instead of
			// the stored fields.
			FontStyle style = FontStyle.Regular;
			if (bold)
			{
				style |= FontStyle.Bold;
			}
			if (italic)
			{
				style |= FontStyle.Italic;
			}
			if (underline)
			{
				style |= FontStyle.Underline;
			}
			if (strikeout)
			{
				style |= FontStyle.Strikeout;
			}
			try
			{
				// The Font is created only to see whether GDI+ accepts this family, size and
				// style, and it is disposed at once.
				using (Font f = new Font(family, size, style)) { }
			}
			catch (Exception e)
			{
				// Any failure of the Font constructor, such as a size of zero or less, is rethrown
				// as ArgumentException with the original kept as the inner exception.
				throw new ArgumentException("Font is invalid", e);
			}
		}

		/// <summary>
		/// Converts the character style to a font.
		/// </summary>
		public Font ToFont()
		{
			FontStyle style = FontStyle.Regular;
			if (_fontBold)
			{
				style |= FontStyle.Bold;
			}
			if (_fontItalic)
			{
				style |= FontStyle.Italic;
			}
			if (_fontUnderline)
			{
				style |= FontStyle.Underline;
			}
			if (_fontStrikeout)
			{
				style |= FontStyle.Strikeout;
			}
			// The caller owns the returned Font and is responsible for disposing it.
			return new Font(_fontFamily, _fontSize, style);
		}

		/// <summary>
		/// Constructs a new CharacterStyle with the default values.
		/// </summary>
		public CharacterStyle()
		{
		}
		
		/// <summary>
		/// Defaults for a new CharacterStyle. They are assigned directly and never pass through
		/// CheckFont.
		/// </summary>
		bool _fontBold = false;
		bool _fontItalic = false;
		bool _fontUnderline = false;
		bool _fontStrikeout = false;
		string _fontFamily = "Times New Roman";
		float _fontSize = 9f;
		Color _fontColor = Color.Black;
		/// <summary>
		/// Starts as Color.Empty, the same value that Override reads as leaving the background
		/// unchanged.
		/// </summary>
		Color _backgroundColor = Color.Empty;
		bool _isProtected = false;
		WordBreakStyles _wordBreakStyle = WordBreakStyles.Standard;
	}
}
