/*
 * Carries the reply to selecting a project. Attribute 0 names the client version file, and
 * attribute 1 counts the license codes that follow, one encoded line each. From protocol 1.3, the
 * HTTP path also reads attribute 2 as a count of three-field item version lines. The socket path
 * and WriteToStream handle only the license codes.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;

namespace Brinotro.SoftwareUpdate.Net
{
	public class SelectProjectResponse: ProtocolResponse
	{
		public SelectProjectResponse(): base() 
		{
			ItemVersionInfos = new List<ItemVersionInfo>();
			// Three attributes are required so that indexes 0 to 2 can be used directly.
			SetMinAttributeCount(3);
		}

		private List<string> _licenseCodes = new List<string>();
        public List<ItemVersionInfo> ItemVersionInfos { get; private set; }

		public string ClientVersionFile
		{
			get { return Attributes[0]; }
			set { Attributes[0] = value; }
		}

		public List<string> LicenseCodes
		{
			get { return _licenseCodes; }
		}
		
		public override void ReadFromHttpResponse(HttpWebResponseReader reader, Version protocolVersion)
		{
			base.ReadFromHttpResponse(reader, protocolVersion);
			if (IsError)
			{
				return;
			}

			int licenseCount = Convert.ToInt32(Attributes[1]);
			// Before protocol 1.3 no item version lines follow, so the count is forced to zero.
			int itemVersionInfoCount = (protocolVersion >= new Version(1, 3) ? Convert.ToInt32(Attributes[2]) : 0);

			LicenseCodes.Clear();
			for (int i = 0 ; i < licenseCount; i++)
			{
				LicenseCodes.Add(ProtocolHelper.DecodeAttribute(reader.ReadLine()));
			}

			ItemVersionInfos.Clear();
			for (int i = 0; i < itemVersionInfoCount; i++)
			{
				List<string> attributes = ProtocolHelper.DecodeAttributeLine(reader.ReadLine());
				// A malformed item line throws ProtocolException instead of setting Error, so the
				// caller sees an exception rather than an error response.
				if (attributes.Count != 3)
				{
					throw new ProtocolException("Invalid version info attributes");
				}
				try
				{
					ItemVersionInfo itemVersionInfo = new ItemVersionInfo();
					// The item type and check type arrive as numbers and are cast to their enums;
					// a non-numeric field becomes a ProtocolException through the catch below.
					itemVersionInfo.ItemType = (ItemVersionInfoType)(Convert.ToUInt32(attributes[0]));
					itemVersionInfo.ItemName = attributes[1];
					itemVersionInfo.VersionCheckType = (Model.AvailabilityCheckType)(Convert.ToUInt32(attributes[2]));
					ItemVersionInfos.Add(itemVersionInfo);
				}
				catch (FormatException ex)
				{
					throw new ProtocolException(ex.Message);
				}
			}
		}

		public override void ReadFromNetwork(NetworkReader reader, Version protocolVersion)
		{
			base.ReadFromNetwork(reader, protocolVersion);
			if (IsError)
			{
				return;
			}

			int licenseCount = Convert.ToInt32(Attributes[1]);
			LicenseCodes.Clear();
			for (int i = 0; i < licenseCount; i++)
			{
				LicenseCodes.Add(ProtocolHelper.DecodeAttribute(reader.ReadLine()));
			}
		}

		public override void WriteToStream(NetworkStream stream, Version protocolVersion)
		{
			// Readers take the license count from attribute 1, so it is set from the list before
			// the base call.
			Attributes[1] = _licenseCodes.Count.ToString();
			base.WriteToStream(stream, protocolVersion);
			if (IsError)
			{
				return;
			}

			StreamWriter writer = new StreamWriter(stream);
			writer.NewLine = "\n";
			foreach (string licenseCode in _licenseCodes)
			{
				writer.WriteLine(ProtocolHelper.EncodeAttribute(licenseCode));
			}
			writer.Flush();
		}
	}
}
