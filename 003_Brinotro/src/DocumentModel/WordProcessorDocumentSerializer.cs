using System;
using System.IO;
using System.Text;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Provides base functionality for all word processing document serializers
	/// implementation.
	/// </summary>
	public abstract class WordProcessorDocumentSerializer
	{
		/// <summary>
		/// The stream is shared by reads and writes and is never disposed here; the caller owns it
		/// and its lifetime.
		/// </summary>
		private Stream _stream;

		/// <summary>
		/// Writes the specified word processing document. When implementing this
		/// method in a derived class, writes the specified document to the
		/// internal stream of the serializer.
		/// </summary>
		/// <param name="document">
		/// The <see cref="WordProcessorDocument"/> to write.
		/// </param>
		/// <param name="content">
		/// The <see cref="WordProcessorDocumentContent"/> enumeration value
		/// that indicates the part of the document to write.
		/// </param>
		public abstract void WriteDocument( WordProcessorDocument document, WordProcessorDocumentContent content );

		/// <summary>
		/// Reads the specified word processing document from the
		/// internal stream of the serializer. When implementing this
		/// method in a derived class, populated the specified document using
		/// the data stream of the serializer.
		/// </summary>
		/// <param name="document">
		/// The <see cref="WordProcessorDocument"/> to read.
		/// </param>
		public abstract void ReadDocument( WordProcessorDocument document );

		/// <summary>
		///  Initializes a new instance of the <see cref="WordProcessorDocumentSerializer"/> class.
		/// </summary>
		/// <param name="stream">
		/// A <see cref="Stream"/> that should be used by the serializer to write or read a
		/// <see cref="WordProcessorDocument"/>.
		/// </param>
		public WordProcessorDocumentSerializer( Stream stream )
		{
			_stream = stream;
		}

		/// <summary>
		/// Gets the internal stream used by the serializer.
		/// </summary>
		protected Stream Stream
		{
			get
			{
				return _stream;
			}
		}

		/// <summary>
		/// Writes the specified <see cref="WordProcessorDocument"/>.
		/// </summary>
		/// <param name="document">
		/// The <see cref="WordProcessorDocument"/> to write.
		/// </param>
		public void WriteDocument( WordProcessorDocument document )
		{
			// Writing without a content value writes the whole document.
			WriteDocument( document, WordProcessorDocumentContent.Document );
		}

		/// <summary>
		/// Creates new serializer that can process text in the specified
		/// stream.
		/// </summary>
		/// <param name="stream">
		/// A <see cref="Stream"/> containing the text.
		/// </param>
		/// <returns>
		/// A <see cref="WordProcessorDocumentSerializer"/> that can be used to read
		/// the text in the specified stream.
		/// </returns>
		public static WordProcessorDocumentSerializer CreateSerializer( Stream stream )
		{
			// The position is saved so the sniffing read below can be undone; the stream must
			// therefore be seekable.
			long position = stream.Position;
			try
			{
				// This reader is not disposed, because disposing it would close the stream that
				// the returned serializer still needs. It may buffer past the first line, which is
				// why the position is restored in the finally block rather than relying on the
				// reader.
				StreamReader reader = new StreamReader( stream );

				// Try to read a line using a text reader
				string line = reader.ReadLine();

				// If we read something try to see what if it's XML
				if ( ( line != null ) && ( line.StartsWith( "<?xml " ) || line.StartsWith( "<BrinotroXMLWPData" ) ) )
				{
					// It's XML so create an XML reader for the stream
					return new WordProcessorDocumentXmlSerializer( stream );
				}
				else
				{
					// It's not XML so we'll just create the default serializer
					return new WordProcessorDocumentTextSerializer( stream );
				}
			}
			finally
			{
				// Seek to the original position in the stream to enable this
				// method to be called multiple times.
				stream.Position = position;
			}
		}

		/// <summary>
		/// Converts the specified plain text to XML.
		/// </summary>
		/// <param name="s">
		/// A <see cref="String"/> indicating the text to convert to XML.
		/// </param>
		/// <returns>
		/// A <see cref="String"/> indicating the XML data.
		/// </returns>
		public static string ToXml( string s )
		{
			return ToXml( s, WordProcessorDocumentContent.Document );
		}

		/// <summary>
		/// Converts the specified plain text to XML.
		/// </summary>
		/// <param name="s">
		/// A <see cref="String"/> indicating the text to convert to XML.
		/// </param>
		/// <param name="content">
		/// A <see cref="WordProcessorDocumentContent"/> indicating the content to be converted to XML.
		/// </param>
		/// <returns>
		/// A <see cref="String"/> indicating the XML data.
		/// </returns>
		public static string ToXml( string s, WordProcessorDocumentContent content )
		{
			// The input is first detected as XML or plain text, so XML passed in is reparsed
			// rather than wrapped as text. The string is encoded as UTF-8, and the readers below
			// decode with the StreamReader default, which is also UTF-8.
			WordProcessorDocumentSerializer reader = CreateSerializer( new MemoryStream( Encoding.UTF8.GetBytes( s ) ) );
			WordProcessorDocument document = new WordProcessorDocument();
			// The document is fully populated before any writing starts, so reading and writing
			// never share a stream.
			reader.ReadDocument( document );

			WordProcessorDocumentSerializer writer;
			MemoryStream stream = new MemoryStream();
			// The XML output is always produced by this serializer, whichever serializer was
			// chosen to read the input.
			writer = new WordProcessorDocumentXmlSerializer( stream );
			writer.WriteDocument( document, content );

			// The writer leaves the position at the end of what it wrote, so the stream is rewound
			// before the result is read back.
			stream.Seek( 0, SeekOrigin.Begin );
			return new StreamReader( stream ).ReadToEnd();
		}

		/// <summary>
		/// Converts the specified document to XML.
		/// </summary>
		/// <param name="document">
		/// A <see cref="WordProcessorDocument"/> indicating the document to convert to XML.
		/// </param>
		/// <param name="content">
		/// A <see cref="WordProcessorDocumentContent"/> indicating the content to be converted to XML.
		/// </param>
		/// <returns>
		/// A <see cref="String"/> indicating the XML data.
		/// </returns>
		public static string ToXml( WordProcessorDocument document, WordProcessorDocumentContent content )
		{
			// The document is written as it is, with no reading step; content chooses which part
			// is written.
			MemoryStream stream = new MemoryStream();
			WordProcessorDocumentSerializer writer = new WordProcessorDocumentXmlSerializer( stream );
			writer.WriteDocument( document, content );

			stream.Seek( 0, SeekOrigin.Begin );
			return new StreamReader( stream ).ReadToEnd();
		}

		/// <summary>
		/// Converts the specified plain text to text.
		/// </summary>
		/// <param name="s">
		/// A <see cref="String"/> indicating the text to convert to text.
		/// </param>
		/// <returns>
		/// A <see cref="String"/> indicating the text data.
		/// </returns>
		public static string ToPlainText( string s )
		{
			return ToPlainText( s, WordProcessorDocumentContent.Document );
		}

		/// <summary>
		/// Converts the specified plain text to text.
		/// </summary>
		/// <param name="s">
		/// A <see cref="String"/> indicating the text to convert to text.
		/// </param>
		/// <param name="content">
		/// A <see cref="WordProcessorDocumentContent"/> indicating the content to be converted to text.
		/// </param>
		/// <returns>
		/// A <see cref="String"/> indicating the text data.
		/// </returns>
		public static string ToPlainText( string s, WordProcessorDocumentContent content )
		{
			// The input can be either format, so this can also turn XML back into plain text.
			WordProcessorDocumentSerializer reader = CreateSerializer( new MemoryStream( Encoding.UTF8.GetBytes( s ) ) );
			WordProcessorDocument document = new WordProcessorDocument();
			reader.ReadDocument( document );

			WordProcessorDocumentSerializer writer;
			MemoryStream stream = new MemoryStream();
			// Only text paragraphs are written by this serializer, so page breaks and other
			// paragraph kinds are lost in the returned string.
			writer = new WordProcessorDocumentTextSerializer( stream );
			writer.WriteDocument( document, content );

			stream.Seek( 0, SeekOrigin.Begin );
			return new StreamReader( stream ).ReadToEnd();
		}

		/// <summary>
		/// Converts the specified document to text.
		/// </summary>
		/// <param name="document">
		/// A <see cref="WordProcessorDocument"/> indicating the document to convert to text.
		/// </param>
		/// <param name="content">
		/// A <see cref="WordProcessorDocumentContent"/> indicating the content to be converted to text.
		/// </param>
		/// <returns>
		/// A <see cref="String"/> indicating the text data.
		/// </returns>
		public static string ToPlainText( WordProcessorDocument document, WordProcessorDocumentContent content )
		{
			MemoryStream stream = new MemoryStream();
			WordProcessorDocumentSerializer writer = new WordProcessorDocumentTextSerializer( stream );
			writer.WriteDocument( document, content );

			stream.Seek( 0, SeekOrigin.Begin );
			return new StreamReader( stream ).ReadToEnd();
		}
	}
}
