/*
 * Names a report attachment and may also hold its contents. With no bytes, the name is used as a
 * path that is read from disk when the report is saved. With bytes, those bytes are written as
 * they are.
 */
namespace Brinotro.Core.Applications
{
	using System;

	/// <summary>
	/// Metadata about an additional file that is sent along with the report.
	/// </summary>
	public class ReportFile
	{
		// ======================================================================
		// Private variables.
		// ======================================================================
		private byte[] _data;
		private string _fileName;
		private ReportFileLocation _location;




		// ======================================================================
		// Initialization.
		// ======================================================================
		public ReportFile(string fileName) : this(fileName, null) {}

		public ReportFile(string fileName, byte[] data)
		{
			_fileName = fileName;
			// The array reference is stored, not copied, so later changes the caller makes to the
			// array show up in Data and in the saved report.
			_data = data;
			// Fixed at construction: null data means Disk and any array means Memory, including an
			// empty one.
			_location = (_data == null) ? ReportFileLocation.Disk : ReportFileLocation.Memory;
		}





		// ======================================================================
		// Properties.
		// ======================================================================
		public byte[] Data
		{
			get { return _data; }
		}

		public string FileName
		{
			get { return _fileName; }
		}

		public ReportFileLocation Location
		{
			get { return _location; }
		}
	}
}
