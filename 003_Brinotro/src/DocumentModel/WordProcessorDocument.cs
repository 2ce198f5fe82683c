using System;
using System.Collections.Generic;
using System.Drawing;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// A word-processor document: the body paragraphs, the page header and footer, the page
	/// layout (sizes in inches), the default font, numbering and the document's attributes.
	/// Events about paragraphs are raised for the body's paragraphs only.
	/// </summary>
	public class WordProcessorDocument
	{
		private Paragraphs _paragraphs;
		private PageBanner _pageHeader;
		private PageBanner _pageFooter;
		private DocumentAttributes _attributes = new DocumentAttributes();
		private AttributeCharacterStyleOverrides _attributeCharacterStyles = new AttributeCharacterStyleOverrides();
		private CharacterStyleOverrideExpressions _characterStyleExpressions = new CharacterStyleOverrideExpressions();
		private Font _defaultFont = new Font("Times New Roman", 12.0f);
		private Color _defaultFontColor = Color.Black;
		private bool _isColor = true;
		private bool _isLandscape = false;
		private SizeF _pageSize = new SizeF(8.5f, 11f);
		private PageMargins _pageMargins = PageMargins.DefaultPageMargins;
		private float _numberingSpacing = 0.25f;
		private bool _uniformNumberSpacing = true;
		private OutlineLevelFormats _bulletingFormats = OutlineLevelFormats.DefaultBulletingFormats;
		private OutlineLevelFormats _numberingFormats = OutlineLevelFormats.DefaultNumberingFormats;

		public WordProcessorDocument()
		{
			_paragraphs = new Paragraphs(this);
			_paragraphs.ParagraphAdded += delegate(object sender, ParagraphEventArgs e) { Raise(ParagraphAdded, e); };
			_paragraphs.ParagraphRemoved += delegate(object sender, ParagraphEventArgs e) { Raise(ParagraphRemoved, e); };
			_paragraphs.ParagraphChanged += delegate(object sender, ParagraphEventArgs e) { Raise(ParagraphChanged, e); };
			_pageHeader = new PageBanner(this);
			_pageFooter = new PageBanner(this);
		}

		#region Events

		public event ParagraphEventHandler ParagraphAdded;
		public event ParagraphEventHandler ParagraphRemoved;
		public event ParagraphEventHandler ParagraphChanged;
		public event EventHandler FontChanged;
		public event EventHandler FontColorChanged;
		public event EventHandler PageMarginsChanged;
		public event EventHandler LandscapeChanged;
		public event EventHandler PageSizeChanged;
		public event EventHandler NumberingLayoutChanged;

		private void Raise(ParagraphEventHandler handler, ParagraphEventArgs e)
		{
			if (handler != null)
				handler(this, e);
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		#endregion

		#region Content

		/// <summary>
		/// The body's paragraphs.
		/// </summary>
		public Paragraphs Paragraphs
		{
			get { return _paragraphs; }
		}

		public PageBanner PageHeader
		{
			get { return _pageHeader; }
		}

		public PageBanner PageFooter
		{
			get { return _pageFooter; }
		}

		public DocumentAttributes Attributes
		{
			get { return _attributes; }
		}

		public AttributeCharacterStyleOverrides AttributeCharacterStyles
		{
			get { return _attributeCharacterStyles; }
		}

		public CharacterStyleOverrideExpressions CharacterStyleExpressions
		{
			get { return _characterStyleExpressions; }
		}

		/// <summary>
		/// Starts a batch of changes, which EndChange ends. The document raises its events as each
		/// change happens, so a batch needs no more than the bracket.
		/// </summary>
		public void BeginChange()
		{
		}

		public void EndChange()
		{
		}

		#endregion

		#region Layout

		public Font DefaultFont
		{
			get { return _defaultFont; }
			set
			{
				_defaultFont = value;
				Raise(FontChanged);
			}
		}

		public Color DefaultFontColor
		{
			get { return _defaultFontColor; }
			set
			{
				_defaultFontColor = value;
				Raise(FontColorChanged);
			}
		}

		public bool IsColor
		{
			get { return _isColor; }
			set { _isColor = value; }
		}

		public bool IsLandscape
		{
			get { return _isLandscape; }
			set
			{
				_isLandscape = value;
				Raise(LandscapeChanged);
			}
		}

		/// <summary>
		/// The page size in inches, as in portrait.
		/// </summary>
		public SizeF PageSize
		{
			get { return _pageSize; }
			set
			{
				_pageSize = value;
				Raise(PageSizeChanged);
			}
		}

		/// <summary>
		/// The page margins in inches.
		/// </summary>
		public PageMargins PageMargins
		{
			get { return _pageMargins; }
			set
			{
				_pageMargins = value;
				Raise(PageMarginsChanged);
			}
		}

		#endregion

		#region Numbering

		/// <summary>
		/// The space, in inches, that a paragraph's number or bullet takes.
		/// </summary>
		public float NumberingSpacing
		{
			get { return _numberingSpacing; }
			set
			{
				_numberingSpacing = value;
				Raise(NumberingLayoutChanged);
			}
		}

		/// <summary>
		/// Whether numbered paragraphs at one level all take the space of the widest number.
		/// </summary>
		public bool UniformNumberSpacing
		{
			get { return _uniformNumberSpacing; }
			set
			{
				_uniformNumberSpacing = value;
				Raise(NumberingLayoutChanged);
			}
		}

		/// <summary>
		/// The bullets of each outline level, indexed by level - 1.
		/// </summary>
		public OutlineLevelFormats BulletingFormats
		{
			get { return _bulletingFormats; }
		}

		/// <summary>
		/// Gives the number shown before a numbered paragraph, such as "II." or, with full
		/// numbering, "II.A.3."; "" for a paragraph that is not numbered. Paragraphs are counted
		/// per outline level; the count starts again after a paragraph of a lower level or at a
		/// paragraph that resets numbering.
		/// </summary>
		public string GetParagraphOutlineNumber(TextParagraph paragraph, bool fullNumbering)
		{
			if (!paragraph.Style.IsNumbered || paragraph.Style.BulletStyle == BulletsAndNumberingStyle.HiddenNumbering)
				return "";

			List<int> counts = new List<int>();
			for (Paragraph p = paragraph.List == null ? paragraph : paragraph.List.First; p != null; p = p.NextParagraph)
			{
				TextParagraph text = p as TextParagraph;
				if (text != null && text.Style.IsNumbered)
				{
					int level = text.Style.OutlineLevel;
					if (text.Style.ResetNumbering)
						counts.Clear();
					while (counts.Count < level)
						counts.Add(0);
					counts.RemoveRange(level, counts.Count - level);
					counts[level - 1]++;
				}
				if (p == paragraph)
					break;
			}

			int own = paragraph.Style.OutlineLevel;
			string answer = "";
			for (int level = fullNumbering ? 1 : own; level <= own; level++)
				answer += _numberingFormats[level - 1].ToString(counts[level - 1]);
			return answer;
		}

		#endregion
	}
}
