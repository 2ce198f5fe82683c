/*
 * Holds a feedback report and writes it to, or reads it from, a single XML document. The report
 * has contact fields, comments, system details, screenshots and attachments. Save writes each part
 * in a fixed order, embedding screenshots as base64 PNG and attachment contents as base64 CDATA.
 * Load scans the stream for the section elements and hands each one to a helper that reads forward
 * to that section's own end tag, filling the same fields and lists that Save reads from. The
 * SystemInformation object describes the current machine until a load overwrites its values.
 */
namespace Brinotro.Core.Applications
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Text;
	using System.Xml;
	

	/// <summary>
	/// Contains details about a customer error report and providers mechnaisms for saving/loading customer error reports.
	/// </summary>
	public class CustomerFeedbackReport
	{
		// ======================================================================
		// Properties.
		// ======================================================================
		public string CustomerName
		{
			get { return _customerName; }
			set { _customerName = value; }
		}

		public string CustomerEmail
		{
			get { return _customerEmail; }
			set { _customerEmail = value; }
		}

		public string CustomerPhone
		{
			get { return _customerPhone; }
			set { _customerPhone = value; }
		}

		public string Comments
		{
			get { return _comments; }
			set { _comments = value; }
		}

		/// <summary> Gets details about the computer system that an error occurred on. </summary>
		public SystemInformation SystemInformation
		{
			get { return _systemInformation; }
		}

		/// <summary> Gets a lit of screenshots associated with the error report. </summary>
		public List<Screenshot> Screenshots
		{
			get { return _screenshots; }
		}

		/// <summary> Gets a lit of files attached with the error report. </summary>
		public List<ReportFile> AttachedFiles
		{
			get { return _attachedFiles; }
		}






		// ======================================================================
		// Private methods.
		// ======================================================================
		private byte[] GetImageBytes(Image image)
		{
			// Every screenshot is re-encoded as PNG, whatever its original format; LoadScreenshot
			// decodes it with Image.FromStream.
			MemoryStream memStream = new MemoryStream();
			image.Save(memStream, ImageFormat.Png);
			return memStream.GetBuffer();
		}





		// ======================================================================
		// Saving/Loading.
		// ======================================================================
		public void Save(string filename)
		{
			// File.Create replaces any existing file at that path.
			using(FileStream fs = File.Create(filename))
			{
				Save(fs);
				fs.Close();
			}
		}

		public void Save(Stream stream)
		{
			// Setup xml writer settings.
			XmlWriterSettings writerSettings = new XmlWriterSettings();
			// The writer leaves the caller's stream open when it closes, so Save(string) can still
			// close its FileStream and callers passing their own stream can go on using it.
			writerSettings.CloseOutput = false;
			writerSettings.Encoding = System.Text.Encoding.UTF8;
			writerSettings.Indent = true;
			writerSettings.NewLineOnAttributes = true;

			// Create writer.
			XmlWriter writer = XmlWriter.Create(stream, writerSettings);

			// The finally flushes and closes the writer even when a write throws, so a partly
			// written document can already be in the stream.
			try
			{
				// Begin customer error report xml document.
				writer.WriteStartElement("CustomerFeedbackReport");

				// Write contact information.
				writer.WriteStartElement("Details");
				writer.WriteElementString("CustomerName", _customerName);
				writer.WriteElementString("CustomerEmail", _customerEmail);
				writer.WriteElementString("CustomerPhone", _customerPhone);
				writer.WriteStartElement("Comments");
				// CDATA keeps markup characters in the comments unescaped; LoadDetails reads the
				// text back with ReadString.
				writer.WriteCData(_comments);
				writer.WriteEndElement();
				writer.WriteEndElement();

				// Write system information.
				_systemInformation.WriteXml(writer);

				// Write screenshots.
				writer.WriteStartElement("Screenshots");
				foreach(Screenshot sc in _screenshots)
				{
					writer.WriteStartElement("Screenshot");

					// Write caption.
					writer.WriteStartElement("Caption");
					writer.WriteCData(sc.Caption);
					writer.WriteEndElement();

					// Write image.
					writer.WriteStartElement("Image");
					byte[] scData = GetImageBytes(sc.Image);
					// InsertLineBreaks wraps the base64 text every 76 characters;
					// Convert.FromBase64String ignores that whitespace when the image is loaded.
					writer.WriteCData(Convert.ToBase64String(scData, Base64FormattingOptions.InsertLineBreaks));
					writer.WriteEndElement();

					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				// Write attachments.
				writer.WriteStartElement("Attachments");
				foreach(ReportFile repFile in _attachedFiles)
				{
					writer.WriteStartElement("Attachment");
					// Only the name without its directory is stored, so a loaded attachment never
					// has the original path.
					writer.WriteAttributeString("FileName", Path.GetFileName(repFile.FileName));

					byte[] data = null;
					// Disk attachments are read at save time, so the file must still be readable
					// then; a read failure propagates out of Save.
					switch(repFile.Location)
					{
						case ReportFileLocation.Disk:
							data = File.ReadAllBytes(repFile.FileName);
							break;

						case ReportFileLocation.Memory:
							data = repFile.Data;
							break;
					}
					// Any location other than the two handled leaves data null, and the Attachment
					// element then has only its FileName attribute.
					if (data != null)
						writer.WriteCData(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks));

					writer.WriteEndElement();
				}
				writer.WriteEndElement();

				// Close xml document.
				writer.WriteEndElement();
			}
			finally
			{
				writer.Flush();
				writer.Close();
			}
		}

		public void Load(string filename)
		{
			using (FileStream fs = File.OpenRead(filename))
			{
				Load(fs);
				fs.Close();
			}
		}

		public void Load(Stream stream)
		{
			// The reader is created over the caller's stream and is not closed here.
			XmlReader reader = XmlReader.Create(stream);

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						// Section names are matched wherever they occur; each helper consumes its
						// section up to the matching end tag, so this loop never sees that
						// section's children.
						if (reader.Name == "Details")
							LoadDetails(reader);
						else if (reader.Name == "SystemInformation")
							_systemInformation.ReadXml(reader);
						else if (reader.Name == "Screenshots")
							LoadScreenshots(reader);
						else if (reader.Name == "Attachments")
							LoadAttachments(reader);
						break;
					case XmlNodeType.EndElement:
						if (reader.Name == "CustomerFeedbackReport")
						{
							// Leaves the underlying stream at its end once the root element
							// closes; this Seek needs a seekable stream.
							stream.Seek(0, SeekOrigin.End);
						}
						break;
				}
			}
		}

		private void LoadDetails(XmlReader reader)
		{
			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			// Reads until the Details end tag; a child element with an unknown name is stepped
			// over by later Read calls.
			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						// ReadString gathers the element's text, including CDATA, and stops on its
						// end tag, which the next Read in the loop steps past.
						if (reader.Name == "CustomerName")
							this._customerName = reader.ReadString();
						else if (reader.Name == "CustomerEmail")
							this._customerEmail = reader.ReadString();
						else if (reader.Name == "CustomerPhone")
							this._customerPhone = reader.ReadString();
						else if (reader.Name == "Comments")
							_comments = reader.ReadString();
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "Details")
							return;
						break;
				}
			}
		}

		private void LoadScreenshots(XmlReader reader)
		{
			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.Name == "Screenshot")
						{
							Screenshot sc = new Screenshot();
							LoadScreenshot(reader, sc);
							// A Screenshot entry with no Image element is dropped, so its caption
							// is lost.
							if (sc.HasImage)
								_screenshots.Add(sc);
						}
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "Screenshots")
							return;
						break;
				}
			}
		}

		private void LoadScreenshot(XmlReader reader, Screenshot screenshot)
		{
			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.Name == "Caption")
							screenshot.Caption = reader.ReadString();
						else if (reader.Name == "Image")
						{
							using (MemoryStream memStream = new MemoryStream())
							{
								// Invalid base64 makes this throw FormatException, which ends the
								// whole Load.
								byte[] imageBytes = Convert.FromBase64String(reader.ReadString());
								memStream.Write(imageBytes, 0, imageBytes.Length);
								memStream.Seek(0, SeekOrigin.Begin);
								// The image is cloned before memStream is disposed at the end of
								// this block, because an image from Image.FromStream relies on its
								// source stream staying open.
								Image temp = Image.FromStream(memStream, true, true);
								screenshot.Image = (Image)temp.Clone();						
							}
						}
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "Screenshot")
							return;
						break;
				}
			}
		}

		private void LoadAttachments(XmlReader reader)
		{
			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if(reader.Name == "Attachment")
						{
							// The attribute is read while the reader is still on the start tag,
							// before ReadString moves it on.
							string fileName = reader.GetAttribute("FileName");

							byte[] data = null;
							// An empty Attachment element gives null data, so the resulting
							// ReportFile is marked Disk and points at a bare file name.
							if (!reader.IsEmptyElement)
								data = Convert.FromBase64String(reader.ReadString());

							_attachedFiles.Add(new ReportFile(fileName, data));
						}
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "Attachments")
							return;
						break;
				}
			}
		}



		// ======================================================================
		// Private variables.
		// ======================================================================
		private string _customerName = "";
		private string _customerEmail = "";
		private string _customerPhone = "";
		private string _comments = "";
		/// <summary>
		/// Load appends to these lists without clearing them, so loading into an existing report
		/// keeps its earlier entries.
		/// </summary>
		private List<Screenshot> _screenshots = new List<Screenshot>();
		private List<ReportFile> _attachedFiles = new List<ReportFile>();
		/// <summary>
		/// Created together with the report, so a new report already carries the current machine's
		/// details; loading replaces them with the saved values.
		/// </summary>
		private SystemInformation _systemInformation = new SystemInformation();
	}
}
