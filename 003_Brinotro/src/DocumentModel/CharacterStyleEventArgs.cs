/*
 * Event argument classes that carry a style object and a flags value naming the attributes
 * involved. In each Cancel variant a Changing handler may set Cancel, and the raiser reads it back
 * after the event returns to decide whether to apply the change. The text paragraph variants
 * derive from the character style variants. They pass the paragraph style's default character
 * style up as their character style.
 */
using System;
using System.ComponentModel;
using Brinotro.DocumentModel;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Generic pair of a context object and an attributes value, both fixed at construction and
	/// read-only afterwards.
	/// </summary>
	public class AttributeEventArgs<TContext, TAttributes> : EventArgs
	{
		private TAttributes _attributes;
		private TContext _context;
		public AttributeEventArgs(TContext context, TAttributes attributes)
		{
			_context = context;
			_attributes = attributes;
		}
		public TAttributes Attributes
		{
			get
			{
				return _attributes;
			}
		}
		public TContext Context
		{
			get
			{
				return _context;
			}
		}
	}
	public class CancelAttributeEventArgs<TContext, TAttributes> : AttributeEventArgs<TContext, TAttributes>
	{
		private bool _cancel;
		/// <summary>
		/// The two-argument form starts Cancel as false; the three-argument form lets the raiser
		/// preset it.
		/// </summary>
		public CancelAttributeEventArgs(TContext context, TAttributes attributes) : this(context, attributes, false)
		{
		}
		public CancelAttributeEventArgs(TContext context, TAttributes attributes, bool cancel) : base(context, attributes)
		{
			_cancel = cancel;
		}
		public bool Cancel
		{
			get
			{
				return _cancel;
			}
			set
			{
				_cancel = value;
			}
		}
	}
	/// <summary>
	/// CharacterStyleOverride.OnChanged creates one of these for each applied change, after the new
	/// field value has been stored.
	/// </summary>
	public class CharacterStyleOverrideEventArgs : EventArgs
	{
		private CharacterStyleAttributes _charAttributes;
		private CharacterStyleOverride _charStyle; 

		public CharacterStyleOverrideEventArgs(CharacterStyleOverride charStyle, CharacterStyleAttributes charAttributes) : base()
		{
			_charStyle = charStyle;
			_charAttributes = charAttributes;
		}
		public CharacterStyleAttributes CharacterStyleAttributes
		{
			get
			{
				return _charAttributes;
			}
		}
		public CharacterStyleOverride CharacterStyleOverride
		{
			get
			{
				return _charStyle;
			}
		}
	}

	/// <summary>
	/// Cancel starts as passed in. Setting it true in a handler asks the raiser to drop the change.
	/// </summary>
	public class CancelCharacterStyleOverrideEventArgs : CancelEventArgs
	{
		private CharacterStyleAttributes _charAttributes;
		private CharacterStyleOverride _charStyle;

		public CancelCharacterStyleOverrideEventArgs(CharacterStyleOverride charStyle, CharacterStyleAttributes charAttributes, bool cancel) : base(cancel)
		{
			_charStyle = charStyle;
			_charAttributes = charAttributes;
		}
		public CharacterStyleAttributes CharacterStyleAttributes
		{
			get
			{
				return _charAttributes;
			}
		}
		public CharacterStyleOverride CharacterStyleOverride
		{
			get
			{
				return _charStyle;
			}
		}
	}

	public class CancelTextParagraphStyleEventArgs : CancelCharacterStyleOverrideEventArgs
	{
		private TextParagraphStyleAttributes _textAttributes;
		private TextParagraphStyle _textStyle;

		/// <summary>
		/// textStyle.DefaultCharacterStyle is read while the base constructor arguments are
		/// evaluated. So a null textStyle throws before any field is set. The inherited
		/// CharacterStyleOverride property returns whatever that property held at that moment.
		/// </summary>
		public CancelTextParagraphStyleEventArgs(TextParagraphStyle textStyle, TextParagraphStyleAttributes textAttributes, CharacterStyleAttributes charAttributes, bool cancel) : base(textStyle.DefaultCharacterStyle, charAttributes, cancel)
		{
			_textStyle = textStyle;
			_textAttributes = textAttributes;
		}
		public TextParagraphStyleAttributes TextStyleAttributes
		{
			get
			{
				return _textAttributes;
			}
		}
		public TextParagraphStyle TextStyle
		{
			get
			{
				return _textStyle;
			}
		}
	}

	public class TextParagraphStyleEventArgs : CharacterStyleOverrideEventArgs
	{
		private TextParagraphStyleAttributes _textAttributes;
		private TextParagraphStyle _textStyle; 

		/// <summary>
		/// As in the cancelable form, the character style is the paragraph style's
		/// DefaultCharacterStyle read at construction, and a null textStyle throws.
		/// </summary>
		public TextParagraphStyleEventArgs(TextParagraphStyle textStyle, TextParagraphStyleAttributes textAttributes, CharacterStyleAttributes charAttributes) : base(textStyle.DefaultCharacterStyle, charAttributes)
		{
			_textStyle = textStyle;
			_textAttributes = textAttributes;
		}
		public TextParagraphStyleAttributes TextStyleAttributes
		{
			get
			{
				return _textAttributes;
			}
		}
		public TextParagraphStyle TextStyle
		{
			get
			{
				return _textStyle;
			}
		}
	}

	public class ParagraphStyleEventArgs : EventArgs
	{
		private ParagraphStyleAttributes _styleAttributes;
		private ParagraphStyle _paragraphStyle; 
		public ParagraphStyleEventArgs(ParagraphStyle paragraphStyle, ParagraphStyleAttributes styleAttributes) : base()
		{
			_paragraphStyle = paragraphStyle;
			_styleAttributes = styleAttributes;
		}
		public ParagraphStyleAttributes StyleAttributes
		{
			get
			{
				return _styleAttributes;
			}
		}
		public ParagraphStyle ParagraphStyle
		{
			get
			{
				return _paragraphStyle;
			}
		}
	}

	public class CancelParagraphStyleEventArgs : CancelEventArgs
	{
		private ParagraphStyleAttributes _styleAttributes;
		private ParagraphStyle _paragraphStyle; 
		/// <summary>
		/// Unlike the character style variant this takes no cancel argument, so Cancel always
		/// starts false.
		/// </summary>
		public CancelParagraphStyleEventArgs(ParagraphStyle paragraphStyle, ParagraphStyleAttributes styleAttributes) : base()
		{
			_paragraphStyle = paragraphStyle;
			_styleAttributes = styleAttributes;
		}
		public ParagraphStyleAttributes StyleAttributes
		{
			get
			{
				return _styleAttributes;
			}
		}
		public ParagraphStyle ParagraphStyle
		{
			get
			{
				return _paragraphStyle;
			}
		}
	}


}
