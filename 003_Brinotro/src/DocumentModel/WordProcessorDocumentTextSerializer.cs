/*
 * Reads and writes documents as plain text, one line per paragraph, through a writer and a reader
 * created lazily over the base stream. Writing emits only text paragraphs, each prefixed by its
 * numbering text. Reading rebuilds the whole paragraph list from the lines, between BeginChange
 * and EndChange.
 */
using System.IO;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Provides serialization support for word processing documents
	/// using a text format.
	/// </summary>
	public class WordProcessorDocumentTextSerializer : WordProcessorDocumentSerializer
	{
		private TextWriter _textWriter;
		private TextReader _textReader;

		public WordProcessorDocumentTextSerializer( Stream stream ) : base( stream )
		{
		}

		protected TextWriter TextWriter
		{
			get
			{
				// Created once and kept, so later writes append to the same buffered writer over
				// the stream.
				if ( _textWriter == null )
				{
					_textWriter = new StreamWriter( Stream );
				}
				return _textWriter;
			}
		}

		protected TextReader TextReader
		{
			get
			{
				if ( _textReader == null )
				{
					_textReader = new StreamReader( Stream );
				}
				return _textReader;
			}
		}

		public override void WriteDocument( WordProcessorDocument document, WordProcessorDocumentContent content )
		{
			for ( Paragraph currentParagraph = document.Paragraphs.First; currentParagraph != null; currentParagraph = currentParagraph.NextParagraph )
			{
				// Other paragraph kinds, page breaks included, produce no output line.
				if ( currentParagraph is TextParagraph)
				{
					string numbering = ( (TextParagraph)currentParagraph ).NumberingText;
					// A space separates a non-empty numbering from the text, so numbering "1." and
					// text "Intro" give "1. Intro".
					if ( numbering != "" )
						numbering += " ";
					TextWriter.WriteLine( numbering + ((TextParagraph)currentParagraph).Text );
				}
			}
			TextWriter.Flush();
			// Flushing first makes Position the end of the new text, and truncating there drops
			// bytes left over from longer earlier content.
			Stream.SetLength( Stream.Position );
		}

		public override void ReadDocument(WordProcessorDocument document)
		{
			document.BeginChange();
			try
			{
				document.Paragraphs.Clear();

				string s;
				while ( ( s = TextReader.ReadLine() ) != null )
				{
					if ( s == "-- Page Break --" )
						document.Paragraphs.AddLast( new PageBreak() );
					else
						document.Paragraphs.AddLast( new TextParagraph( s ) );
				}
				// Input with no lines still yields one empty text paragraph, so the document never
				// ends up with zero paragraphs.
				if ( document.Paragraphs.Count == 0 )
				{
					document.Paragraphs.AddLast( new TextParagraph() );
				}
			}
			finally
			{
				document.EndChange();
			}
		}
	}
}
