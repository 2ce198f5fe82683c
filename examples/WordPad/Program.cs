/*
 * Runs a word-processor window around one WordProcessor control, with menu commands to open a
 * file, save, preview printing and find and replace in the control. Reading lets
 * WordProcessorDocumentSerializer.CreateSerializer choose the format from the stream, while saving
 * chooses XML or plain text from the file's extension. _fileName keeps the last file loaded or
 * saved and is the starting name in Save As. The optional first command-line argument is opened at
 * startup.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Brinotro.DocumentModel;
using Brinotro.Windows.Forms;

namespace WordPad
{
	/// <summary>
	/// Hosts the WordProcessor control with Open, Save (XML or plain text by extension), Find and
	/// Replace, and Print Preview. WordPad.exe [file] opens the file.
	/// </summary>
	class MainForm : Form
	{
		readonly WordProcessor _wp = new WordProcessor { Dock = DockStyle.Fill };
		string _fileName;

		MainForm(string fileName)
		{
			Text = "WordPad";
			Width = 700;
			Height = 500;
			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add("&Open...", null, delegate { Open(); });
			file.DropDownItems.Add("&Save As...", null, delegate { SaveAs(); });
			file.DropDownItems.Add("Print Pre&view...", null, delegate { PrintPreview(); });
			file.DropDownItems.Add("E&xit", null, delegate { Close(); });
			ToolStripMenuItem edit = new ToolStripMenuItem("&Edit");
			edit.DropDownItems.Add("&Find and Replace...", null, delegate { new FindReplaceDialog { FindItem = new WordProcessorFindItem(_wp) }.Show(this); });
			menu.Items.Add(file);
			menu.Items.Add(edit);
			// The fill-docked editor is added before the menu strip because WinForms docks the
			// later-added controls first: the menu takes the top strip and the editor fills the
			// rest.
			Controls.Add(_wp);
			Controls.Add(menu);
			MainMenuStrip = menu;
			ActiveControl = _wp;
			if (fileName != null)
				Load(fileName);
		}

		/// <summary>
		/// Opens the file, or says why it cannot be read and keeps the document shown.
		/// </summary>
		void Load(string fileName)
		{
			// The file is read into a fresh document, so a failed read leaves the shown document
			// and _fileName unchanged.
			WordProcessorDocument document = new WordProcessorDocument();
			try
			{
				using (FileStream stream = File.OpenRead(fileName))
					WordProcessorDocumentSerializer.CreateSerializer(stream).ReadDocument(document);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			// A document read with no paragraphs gets one empty TextParagraph before it is shown.
			if (document.Paragraphs.First == null)
				document.Paragraphs.AddLast(new TextParagraph());
			_wp.Document = document;
			_fileName = fileName;
			Text = "WordPad - " + Path.GetFileName(fileName);
		}

		void Open()
		{
			using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Documents (*.xml;*.txt)|*.xml;*.txt|All files|*.*" })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
					Load(dialog.FileName);
			}
		}

		/// <summary>
		/// Writes XML for a .xml file and plain text otherwise.
		/// </summary>
		public void Save(string fileName)
		{
			using (FileStream stream = File.Create(fileName))
			{
				// Only the extension .xml, in any case, gives XML: "Notes.XML" is written as XML,
				// while "Notes.txt" or any other name is written as plain text.
				WordProcessorDocumentSerializer serializer = Path.GetExtension(fileName).ToLowerInvariant() == ".xml"
					? (WordProcessorDocumentSerializer)new WordProcessorDocumentXmlSerializer(stream) { PrettyPrint = true }
					: new WordProcessorDocumentTextSerializer(stream);
				serializer.WriteDocument(_wp.Document);
			}
			// The name is recorded only after the write returns; if File.Create or the write
			// throws, the previous name is kept.
			_fileName = fileName;
		}

		void SaveAs()
		{
			using (SaveFileDialog dialog = new SaveFileDialog { Filter = "XML document (*.xml)|*.xml|Plain text (*.txt)|*.txt", FileName = _fileName })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
					Save(dialog.FileName);
			}
		}

		void PrintPreview()
		{
			try
			{
				using (PrintPreviewDialog dialog = new PrintPreviewDialog { Document = new WpDocumentPrintRenderer(_wp.Document).PrintDocument })
					dialog.ShowDialog(this);
			}
			catch (System.Drawing.Printing.InvalidPrinterException ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
		}
	}
}
