/*
 * Models character formatting in which each attribute may be left unset so an underlying style
 * shows through. Tri-state flags use Default, FontFamily null, FontSize zero or less, and colours
 * Color.Empty. A setter ignores the current value; otherwise it asks Changing handlers via
 * OnChanging and, if none cancel, stores the value and raises Changed with that one attribute
 * flag. Merge layers one override on another, ToFont and the colour helpers resolve unset values
 * against a fallback, and OverriddenAttributes reports which are set. The copy constructor and
 * Clone copy fields directly, without events or subscribers.
 */
using System;
using System.Drawing;
using System.Drawing.Text;

namespace Brinotro.DocumentModel
{
	public class CharacterStyleOverride : ICloneable<CharacterStyleOverride>
	{
		#region Fields
		private	Color						_fontColor = Color.Empty; 
		private	Color						_backgroundColor = Color.Empty; 
		private OverridableBoolCharacterStyle		_fontBold;
		private OverridableBoolCharacterStyle		_fontItalic;
		private OverridableBoolCharacterStyle		_fontUnderline; 
		private OverridableBoolCharacterStyle		_fontStrikeout;
		private string					_fontFamily;
		private float					_fontSize;
		private OverridableBoolCharacterStyle		_isProtected;
		/// <summary>
		/// Unlike the other fields this starts at All, not at the unset marker Default. So a new
		/// instance reports DisplayMode in OverriddenAttributes whenever All differs from Default.
		/// </summary>
		private StyleDisplayMode			_displayMode = StyleDisplayMode.All;
		private WordBreakStyles				_wordBreakStyle;
		#endregion
		#region Events
		public event CancelCharacterStyleOverrideEventHandler Changing;
		/// <summary>
		/// Returns true when no handler is attached, without building event arguments. Otherwise it
		/// passes one shared args object with Cancel false to all handlers, and returns false if
		/// Cancel is true after they have all run.
		/// </summary>
		public bool OnChanging(CharacterStyleAttributes attributes)
		{
			if(Changing != null)
			{
				CancelCharacterStyleOverrideEventArgs e = new CancelCharacterStyleOverrideEventArgs(this, attributes, false);
				Changing(this, e);
				return !e.Cancel;
			}
			return true;
		}
		public event CharacterStyleOverrideEventHandler Changed;
		/// <summary>
		/// Called only after the field is stored, so Changed handlers read the new value from the
		/// sender.
		/// </summary>
		public void OnChanged(CharacterStyleAttributes attributes)
		{
			if(Changed != null)
			{
				Changed(this, new CharacterStyleOverrideEventArgs(this, attributes));
			}
		}
		#endregion
		#region Properties
		public OverridableBoolCharacterStyle	FontBold
		{
			get { return _fontBold; }
			// Same pattern in every setter below. An equal value returns early with no events. A
			// vetoed change leaves the field as it was and raises no Changed.
			set 
			{	if(_fontBold != value)
				{
					if(OnChanging(CharacterStyleAttributes.FontBold))
					{
						_fontBold = value;
						OnChanged(CharacterStyleAttributes.FontBold); 
					}
				}
			}
		}
		public OverridableBoolCharacterStyle	FontItalic
		{
			get { return _fontItalic; }
			set 
			{	if(_fontItalic != value)
				{
					if(OnChanging(CharacterStyleAttributes.FontItalic))
					{
						_fontItalic = value;
						OnChanged(CharacterStyleAttributes.FontItalic); 
					}
				}
			}
		}
		public OverridableBoolCharacterStyle	FontUnderline
		{
			get { return _fontUnderline; }
			set 
			{	if(_fontUnderline != value)
				{
					if(OnChanging(CharacterStyleAttributes.FontUnderline))
					{
						_fontUnderline = value;
						OnChanged(CharacterStyleAttributes.FontUnderline); 
					}
				}
			}
		}
		public OverridableBoolCharacterStyle	FontStrikeout
		{
			get { return _fontStrikeout; }
			set 
			{	if(_fontStrikeout != value)
				{
					if(OnChanging(CharacterStyleAttributes.FontStrikeout))
					{
						_fontStrikeout = value;
						OnChanged(CharacterStyleAttributes.FontStrikeout); 
					}
				}
			}
		}
		public string FontFamily
		{
			get
			{
				return _fontFamily;
			}
			set
			{
				// String inequality compares contents, so assigning an equal string raises no
				// events. Null is a valid value and means unset.
				if(_fontFamily != value)
				{
					if(OnChanging(CharacterStyleAttributes.FontFamily))
					{
						_fontFamily = value;
						OnChanged(CharacterStyleAttributes.FontFamily);
					}
				}
			}
		}
		public float FontSize
		{
			get
			{
				return _fontSize;
			}
			set
			{
				if(_fontSize != value)
				{
					if(OnChanging(CharacterStyleAttributes.FontSize))
					{
						_fontSize = value;
						OnChanged(CharacterStyleAttributes.FontSize);
					}
				}
			}
		} 
		public Color FontColor
		{
			get { return _fontColor; }
			set 
			{	if(_fontColor != value)
				{
					if(OnChanging(CharacterStyleAttributes.FontColor))
					{
						_fontColor = value;
						OnChanged(CharacterStyleAttributes.FontColor); 
					}
				}
			}
		}
		public Color BackgroundColor
		{
			get { return _backgroundColor; }
			set 
			{	if(_backgroundColor != value)
				{
					if(OnChanging(CharacterStyleAttributes.BackgroundColor))
					{
						_backgroundColor = value;
						OnChanged(CharacterStyleAttributes.BackgroundColor); 
					}
				}
			}
		}
		public OverridableBoolCharacterStyle IsProtected
		{
			get
			{
				return _isProtected;
			}
			set
			{
				if(value != _isProtected)
				{
					if(OnChanging(CharacterStyleAttributes.Protected))
					{
						_isProtected = value;
						OnChanged(CharacterStyleAttributes.Protected);
					}
				}
			}
		}
		/// <summary>
		/// Gets/Sets whether text with this style is shown.
		/// </summary>
		public StyleDisplayMode DisplayMode
		{
			get	{ return _displayMode; }
			set
			{
				if(value != _displayMode)
				{
					if(OnChanging(CharacterStyleAttributes.DisplayMode))
					{
						_displayMode = value;
						OnChanged(CharacterStyleAttributes.DisplayMode);
					}
				}
			}
		}
		public WordBreakStyles WordBreakStyle
		{
			get
			{
				return _wordBreakStyle;
			}
			set
			{
				if(value != _wordBreakStyle)
				{
					if(OnChanging(CharacterStyleAttributes.WordBreakStyle))
					{
						_wordBreakStyle = value;
						OnChanged(CharacterStyleAttributes.WordBreakStyle);
					}
				}
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Constructor.
		/// </summary>
		public CharacterStyleOverride()
		{
		}
		/// <summary>
		/// These overloads chain to the three-argument form, passing Color.Empty for any colour
		/// left out, which marks it unset.
		/// </summary>
		public CharacterStyleOverride(Font fromFont) : this(fromFont, Color.Empty)
		{
		}
		public CharacterStyleOverride(Font fromFont, Color color) : this(fromFont, color, Color.Empty)
		{
		}
		/// <summary>
		/// Every tri-state flag becomes True or False, never Default, so all four count as
		/// overridden. IsProtected, DisplayMode and WordBreakStyle keep their initial field values.
		/// Fields are written directly, so no events fire, and a null font throws.
		/// </summary>
		public CharacterStyleOverride(Font fromFont, Color fontColor, Color backgroundColor) : this()
		{
			_fontBold = fromFont.Bold ? OverridableBoolCharacterStyle.True : OverridableBoolCharacterStyle.False;
			_fontItalic = fromFont.Italic ? OverridableBoolCharacterStyle.True : OverridableBoolCharacterStyle.False;
			_fontUnderline = fromFont.Underline ? OverridableBoolCharacterStyle.True : OverridableBoolCharacterStyle.False;
			_fontStrikeout = fromFont.Strikeout ? OverridableBoolCharacterStyle.True : OverridableBoolCharacterStyle.False;
			_fontFamily = fromFont.Name;
			_fontSize = fromFont.Size;
			_fontColor = fontColor;
			_backgroundColor = backgroundColor;
		}

		/// <summary>
		/// Copies the same eleven fields as Clone. Subscribers to copyFrom's Changing and Changed
		/// are not carried over.
		/// </summary>
		public CharacterStyleOverride(CharacterStyleOverride copyFrom) : this()
		{
			_backgroundColor = copyFrom._backgroundColor;
			_fontBold = copyFrom._fontBold;
			_fontColor = copyFrom._fontColor;
			_fontFamily = copyFrom._fontFamily;
			_fontItalic = copyFrom._fontItalic;
			_fontSize = copyFrom._fontSize;
			_fontStrikeout = copyFrom._fontStrikeout;
			_fontUnderline = copyFrom._fontUnderline;
			_isProtected = copyFrom._isProtected;
			_displayMode = copyFrom._displayMode;
			_wordBreakStyle = copyFrom._wordBreakStyle;
		}

		/// <summary>
		/// Returns a newly constructed CharacterStyleOverride whose members have values
		/// reflecting the values contained in both this and the supplied CharacterStyleOverride.
		/// Any members of the supplied CharacterStyleOverride that contain non-default values
		/// override the values on this object.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public CharacterStyleOverride Merge(CharacterStyleOverride style)
		{
			// Builds a new object and leaves both inputs unchanged. For each attribute the
			// argument's value wins unless it is that attribute's unset marker. Example: this has
			// FontSize 12 and FontBold True; style has FontSize 0 and FontBold False; the result
			// has FontSize 12 and FontBold False. A null style throws.
			CharacterStyleOverride newStyle = new CharacterStyleOverride();
			newStyle._fontBold = style.FontBold == OverridableBoolCharacterStyle.Default ? this.FontBold : style.FontBold;
			newStyle._fontItalic = style.FontItalic == OverridableBoolCharacterStyle.Default ? this.FontItalic : style.FontItalic;
			newStyle._fontUnderline = style.FontUnderline == OverridableBoolCharacterStyle.Default ? this.FontUnderline : style.FontUnderline;
			newStyle._fontStrikeout = style.FontStrikeout == OverridableBoolCharacterStyle.Default ? this.FontStrikeout : style.FontStrikeout;
			newStyle._fontFamily = style.FontFamily == null ? this.FontFamily : style.FontFamily;
			newStyle._fontSize = style.FontSize <= 0 ? this.FontSize : style.FontSize;
			newStyle._fontColor = style.FontColor == Color.Empty ? this.FontColor : style.FontColor;
			newStyle._backgroundColor = style.BackgroundColor == Color.Empty ? this.BackgroundColor : style.BackgroundColor;
			newStyle._isProtected = style.IsProtected == OverridableBoolCharacterStyle.Default ? this.IsProtected : style.IsProtected;
			// These two go through the new object's setters rather than its fields. The object has
			// no subscribers yet, so OnChanging allows the change and no event reaches anyone.
			newStyle.DisplayMode = style.DisplayMode == StyleDisplayMode.Default ? this.DisplayMode : style.DisplayMode;
			newStyle.WordBreakStyle = style.WordBreakStyle == WordBreakStyles.Default ? this.WordBreakStyle : style.WordBreakStyle;
			return newStyle;
		}
		/// <summary>
		/// Returns a Font object for the character styles to which attributes in this CharacterStyleOverride
		/// have been applied.
		/// </summary>
		/// <param name="baseFont">The base font from the paragraph style.</param>
		/// <returns></returns>
		public Font ToFont(Font baseFont)
		{
			// In the case of undefined attributes, the default paragraph style
			// or previous character style's attributes are used instead.
			FontStyle style;
			string fontName;
			float fontSize;

			// Starts from the base font's style bits. True sets a bit, False clears it and Default
			// leaves it. Example: base Bold|Italic with FontBold False and FontItalic Default
			// yields Italic.
			style = baseFont.Style;
			switch(_fontBold)
			{
				case OverridableBoolCharacterStyle.True:		style |= FontStyle.Bold;	break;
				case OverridableBoolCharacterStyle.False:		style &= ~FontStyle.Bold;	break;
			}
			switch(_fontItalic)
			{
				case OverridableBoolCharacterStyle.True:		style |= FontStyle.Italic;		break;
				case OverridableBoolCharacterStyle.False:		style &= ~FontStyle.Italic;		break;
			}
			switch(_fontUnderline)
			{
				case OverridableBoolCharacterStyle.True:		style |= FontStyle.Underline;	break;
				case OverridableBoolCharacterStyle.False:		style &= ~FontStyle.Underline;	break;
			}
			switch(_fontStrikeout)
			{
				case OverridableBoolCharacterStyle.True:		style |= FontStyle.Strikeout ;	break;
				case OverridableBoolCharacterStyle.False:		style &= ~FontStyle.Strikeout ;	break;
			}

			// A null family, or a size of zero or less, falls back to the base font. For example,
			// _fontSize 0 with a 10 point base gives 10.
			fontName = _fontFamily != null ? _fontFamily : baseFont.Name;
			fontSize = _fontSize  > 0F? _fontSize : baseFont.Size;

			// Returns a new Font on each call, which the caller must dispose. Colours are not part
			// of a Font and come from FontColorToColor and BackgroundColorToColor.
			return new Font(fontName, fontSize, style);
		}
		/// <summary>
		/// Returns the current font color value if one is set, otherwise returns the supplied default
		/// color.
		/// </summary>
		/// <param name="defaultColor"></param>
		/// <returns></returns>
		public Color FontColorToColor(Color defaultColor)
		{
			// Example: with FontColor Empty and defaultColor Black this returns Black; once
			// FontColor is Red it returns Red whatever the default.
			if(_fontColor != Color.Empty)
				return _fontColor;
			return defaultColor;
		}
		public Color BackgroundColorToColor(Color defaultColor)
		{
			if(_backgroundColor != Color.Empty)
				return _backgroundColor;
			return defaultColor;
		}
		/// <summary>
		/// Returns the character style attributes overriden by this CharacterStyle object.
		/// </summary>
		/// <returns></returns>
		public CharacterStyleAttributes OverriddenAttributes()
		{
			// ORs in one bit per set attribute, using the same unset markers that Merge tests, so
			// a zero result means every attribute falls through.
			CharacterStyleAttributes overridden = CharacterStyleAttributes.None;
			if(BackgroundColor != Color.Empty)
				overridden |= CharacterStyleAttributes.BackgroundColor;
			if(FontBold != OverridableBoolCharacterStyle.Default)
				overridden |= CharacterStyleAttributes.FontBold;
			if(FontColor != Color.Empty)
				overridden |= CharacterStyleAttributes.FontColor;
			if(FontFamily != null)
				overridden |= CharacterStyleAttributes.FontFamily;
			if(FontItalic != OverridableBoolCharacterStyle.Default)
				overridden |= CharacterStyleAttributes.FontItalic;
			if(FontSize > 0)
				overridden |= CharacterStyleAttributes.FontSize;
			if(FontStrikeout != OverridableBoolCharacterStyle.Default)
				overridden |= CharacterStyleAttributes.FontStrikeout;
			if(FontUnderline != OverridableBoolCharacterStyle.Default)
				overridden |= CharacterStyleAttributes.FontUnderline;
			if(IsProtected != OverridableBoolCharacterStyle.Default)
				overridden |= CharacterStyleAttributes.Protected;
			if(DisplayMode != StyleDisplayMode.Default)
				overridden |= CharacterStyleAttributes.DisplayMode;
			if(WordBreakStyle != WordBreakStyles.Default)
				overridden |= CharacterStyleAttributes.WordBreakStyle;

			return overridden;
		}

		#endregion

		#region ICloneable<CharacterStyleOverride> Members

		public CharacterStyleOverride Clone()
		{
			// Gives the same result as the copy constructor: a field-for-field copy with no
			// subscribers, and no events raised.
			CharacterStyleOverride characterStyle = new CharacterStyleOverride();
			characterStyle._backgroundColor = _backgroundColor;
			characterStyle._fontBold = _fontBold;
			characterStyle._fontColor = _fontColor;
			characterStyle._fontFamily = _fontFamily;
			characterStyle._fontItalic = _fontItalic;
			characterStyle._fontSize = _fontSize;
			characterStyle._fontStrikeout = _fontStrikeout;
			characterStyle._fontUnderline = _fontUnderline;
			characterStyle._isProtected = _isProtected;
			characterStyle._displayMode = _displayMode;
			characterStyle._wordBreakStyle = _wordBreakStyle;

			return characterStyle;
		}

		#endregion
	}

}
