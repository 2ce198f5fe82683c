/*
 * Reads and writes the list of update editions a server offers, as one count attribute followed by
 * text lines. Once the base response has been read and is not an error, Attributes[0] gives the
 * edition count. Each edition then takes one encoded attribute line, followed by as many
 * dependency lines as that line's dependency count. The protocol version decides the layout: 1.0
 * lines carry no GUIDs, 1.1 adds the edition GUID, a test-mode flag and the no-license URL and
 * message, and 1.2 appends an unavailable flag. The HTTP and socket read paths parse identically,
 * and WriteToStream emits the layout both expect.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;

using Brinotro.SoftwareUpdate.Model;

namespace Brinotro.SoftwareUpdate.Net
{
	public class AvailableEditionsResponse: ProtocolResponse
	{
		/// <summary>
		/// At least one attribute is needed because the first one holds the edition count.
		/// </summary>
		public AvailableEditionsResponse(): base()
		{
			SetMinAttributeCount(1);
		}

		/// <summary>
		/// The read methods only append to this list and never clear it, so reading twice into one
		/// instance accumulates editions; WriteToStream serializes its contents.
		/// </summary>
		private List<UpdateEditionInfo> _availableEditions = new List<UpdateEditionInfo>();
		public List<UpdateEditionInfo> AvailableEditions
		{
			get { return _availableEditions; }
		}

		/// <summary>
		/// Parses the edition lines that follow the base response. A short edition line sets Error
		/// and stops further reading but keeps the editions already added. A malformed GUID,
		/// version, date, number or enum name surfaces as the exception thrown by the matching
		/// parse call.
		/// </summary>
		public override void ReadFromHttpResponse(HttpWebResponseReader reader, Version protocolVersion)
		{
			base.ReadFromHttpResponse(reader, protocolVersion);
			if (IsError)
			{
				return;
			}

			// A count of zero or less yields no editions, and a non-numeric count throws from
			// Convert.ToInt32.
			int editionCount = Convert.ToInt32(Attributes[0]);
			if (editionCount > 0)
			{
				for (int i = 0; i < editionCount; i ++)
				{
					List<string> attributes = ProtocolHelper.DecodeAttributeLine(reader.ReadLine());
					// This is the minimum field count per edition line: 9 for 1.0 (eight fields
					// plus the dependency count), 13 for 1.1 (adding the GUID and three more
					// fields), and 14 for 1.2 (adding the unavailable flag). Fields beyond the
					// minimum are ignored.
					int editionAttributeCount = (protocolVersion >= new Version(1, 2) ? 14 : (protocolVersion >= new Version(1, 1) ? 13 : 9));
					if (attributes.Count < editionAttributeCount)
					{
						Error = ProtocolError.ProtocolError;
						ErrorMessage = "Invalid number of attributes for a project update edition";
						// This break leaves the edition loop, so any remaining edition and
						// dependency lines stay unread in the reader.
						break;
					}
					UpdateEditionInfo newEdition;

					int dependenciesCountAttribute;
					if (protocolVersion >= new Version(1, 1))
					{
						// From 1.1 on, index 0 is the GUID, indexes 1 to 8 are the fields shared
						// with 1.0, and 9 to 11 are the test mode, no-license URL and no-license
						// message. The unavailable flag sits at 13 because the writer appends it
						// after the dependency count at 12.
						newEdition = new UpdateEditionInfo(
							new Guid(attributes[0]),
							attributes[1],
							new Version(attributes[2]),
							Convert.ToDateTime(attributes[3]),
							attributes[4],
							(VersionCheckType)(Enum.Parse(typeof(VersionCheckType), attributes[5])),
							attributes[6],
                            Convert.ToInt32(attributes[7]),
							attributes[8],
							Convert.ToBoolean(attributes[9]),
							(protocolVersion >= new Version(1, 2) ? Convert.ToBoolean(attributes[13]) : false),
							attributes[10],
							attributes[11]);
						dependenciesCountAttribute = 12;
					}
					else
					{
						// A 1.0 line has no GUID, so every field index shifts down by one, and the
						// 1.1 extras default to an empty GUID, false and empty strings.
						newEdition = new UpdateEditionInfo(
							Guid.Empty,
							attributes[0],
							new Version(attributes[1]),
							Convert.ToDateTime(attributes[2]),
							attributes[3],
							(VersionCheckType)(Enum.Parse(typeof(VersionCheckType), attributes[4])),
							attributes[5],
							Convert.ToInt32(attributes[6]),
							attributes[7],
							false,
                            false,
                            "",
                            "");
						dependenciesCountAttribute = 8;
					}

					// Create the dependency list
					int dependenciesCount = Convert.ToInt32(attributes[dependenciesCountAttribute]);
					// Dependency lines follow their edition line directly, so they must all be
					// consumed here before the next edition line is read.
					for (int j = 0; j < dependenciesCount; j ++)
					{
						List<string> dependencyAttributes = ProtocolHelper.DecodeAttributeLine(reader.ReadLine());
						// A 1.0 dependency line is name, check type, value, and later versions
						// insert the edition GUID after the name. Counting from the end keeps the
						// type at Count - 2 and the value at Count - 1 in both layouts, for
						// example indexes 2 and 3 for a four-field line. Unlike edition lines, the
						// count must match exactly.
						int dependencyAttributeCount = (protocolVersion > new Version(1, 0) ? 4 : 3);
						if (dependencyAttributes.Count != dependencyAttributeCount)
						{
							Error = ProtocolError.ProtocolError;
							ErrorMessage = "Invalid number of attributes for a project update dependency";
							break;
						}
						Guid editionGuid = (protocolVersion > new Version(1,0) ? new Guid(dependencyAttributes[1]) : Guid.Empty);
                        // The check type decides whether the last field is parsed as a date or as
                        // a Version.
                        if ((VersionCheckType)(Enum.Parse(typeof(VersionCheckType), dependencyAttributes[dependencyAttributeCount - 2])) ==
                            VersionCheckType.Date)
						{
							newEdition.EditionDependencies.Add(new UpdateEditionDependency(
								dependencyAttributes[0], 
								editionGuid,
								Convert.ToDateTime(dependencyAttributes[dependencyAttributeCount - 1])));
						}
						else
						{
							newEdition.EditionDependencies.Add(new UpdateEditionDependency(
								dependencyAttributes[0],
								editionGuid,
								new Version(dependencyAttributes[dependencyAttributeCount - 1])));
						}
					}

					_availableEditions.Add(newEdition);
				}
			}
		}

		/// <summary>
		/// Parses exactly as ReadFromHttpResponse does, but takes its lines from the socket-backed
		/// NetworkReader.
		/// </summary>
		public override void ReadFromNetwork(NetworkReader reader, Version protocolVersion)
		{
			base.ReadFromNetwork(reader, protocolVersion);
			if (IsError)
			{
				return;
			}

			int editionCount = Convert.ToInt32(Attributes[0]);
			if (editionCount > 0)
			{
				for (int i = 0; i < editionCount; i ++)
				{
					List<string> attributes = ProtocolHelper.DecodeAttributeLine(reader.ReadLine());
					int editionAttributeCount = (protocolVersion >= new Version(1, 2) ? 14 : (protocolVersion >= new Version(1, 1) ? 13 : 9));
					if (attributes.Count < editionAttributeCount)
					{
						Error = ProtocolError.ProtocolError;
						ErrorMessage = "Invalid number of attributes for a project update edition";
						break;
					}
					UpdateEditionInfo newEdition;
					int dependenciesCountAttribute;
					if (protocolVersion >= new Version(1, 1))
					{
						newEdition = new UpdateEditionInfo(
							new Guid(attributes[0]),
							attributes[1],
							new Version(attributes[2]),
							Convert.ToDateTime(attributes[3]),
							attributes[4],
							(VersionCheckType)(Enum.Parse(typeof(VersionCheckType), attributes[5])),
							attributes[6],
							Convert.ToInt32(attributes[7]),
							attributes[8],
							Convert.ToBoolean(attributes[9]),
							(protocolVersion >= new Version(1, 2) ? Convert.ToBoolean(attributes[13]) : false),
							attributes[10],
							attributes[11]);
						dependenciesCountAttribute = 12;
					}
					else
					{
						newEdition = new UpdateEditionInfo(
							Guid.Empty,
							attributes[0],
							new Version(attributes[1]),
							Convert.ToDateTime(attributes[2]),
							attributes[3],
							(VersionCheckType)(Enum.Parse(typeof(VersionCheckType), attributes[4])),
							attributes[5],
							Convert.ToInt32(attributes[6]),
							attributes[7],
							false, 
							false,
                            "",
                            "");
						dependenciesCountAttribute = 8;
					}

					// Create the dependency list
					int dependenciesCount = Convert.ToInt32(attributes[dependenciesCountAttribute]);
					for (int j = 0; j < dependenciesCount; j ++)
					{
						List<string> dependencyAttributes = ProtocolHelper.DecodeAttributeLine(reader.ReadLine());
						int dependencyAttributeCount = (protocolVersion > new Version(1, 0) ? 4 : 3);
						if (dependencyAttributes.Count != dependencyAttributeCount)
						{
							Error = ProtocolError.ProtocolError;
							ErrorMessage = "Invalid number of attributes for a project update dependency";
							break;
						}
						Guid editionGuid = (protocolVersion > new Version(1,0) ? new Guid(dependencyAttributes[1]) : Guid.Empty);
						if ((VersionCheckType)(Enum.Parse(typeof(VersionCheckType), dependencyAttributes[dependencyAttributeCount - 2])) == 
							VersionCheckType.Date)
						{
							newEdition.EditionDependencies.Add(new UpdateEditionDependency(
								dependencyAttributes[0], 
								editionGuid,
								Convert.ToDateTime(dependencyAttributes[dependencyAttributeCount - 1])));
						}
						else
						{
							newEdition.EditionDependencies.Add(new UpdateEditionDependency(
								dependencyAttributes[0],
								editionGuid,
								new Version(dependencyAttributes[dependencyAttributeCount - 1])));
						}
					}

					_availableEditions.Add(newEdition);
				}
			}
		}

		/// <summary>
		/// Writes the base response, then one line per edition followed by its dependency lines, in
		/// the order the read methods consume them. An error response gets nothing beyond the base
		/// output.
		/// </summary>
		public override void WriteToStream(NetworkStream stream, Version protocolVersion)
		{
			// The count is stored before the base call because readers take the edition count from
			// the first attribute.
			Attributes[0] = _availableEditions.Count.ToString();
			base.WriteToStream(stream, protocolVersion);
			if (IsError)
			{
				return;
			}

			StreamWriter writer = new StreamWriter(stream);
			// NetworkReader.ReadLine ends a line at a single '\n', so the platform line ending is
			// overridden here.
			writer.NewLine = "\n";
			foreach (UpdateEditionInfo edition in AvailableEditions)
			{
				List<string> attributes = new List<string>();
				// The field order below must match the indexes the read methods use.
				if (protocolVersion >= new Version(1, 1))
				{
					attributes.Add(edition.Guid.ToString());
				}
				attributes.Add(edition.Title);
				attributes.Add(edition.Version.ToString());
				// Dates are written in the sortable "s" format, which the readers turn back into a
				// DateTime with Convert.ToDateTime.
				attributes.Add(edition.Date.ToString("s"));
				attributes.Add(edition.DateDisplayFormat);
				attributes.Add(edition.VersionCheckType.ToString());
				attributes.Add(edition.Description);
				attributes.Add(edition.SizeInBytes.ToString());
				attributes.Add(edition.RequiredLicenseCodes);
				if (protocolVersion >= new Version(1, 1))
				{
					attributes.Add(edition.IsTestMode.ToString());
					attributes.Add(edition.NoLicenseUrl);
					attributes.Add(edition.NoLicenseMessage);
				}

				// Write depedency count
				attributes.Add(edition.EditionDependencies.Count.ToString());

				// For protocol version 1.2 (or greater), also return the IsUnavailableAttribute
				if (protocolVersion >= new Version(1, 2))
				{
					attributes.Add(edition.IsUnavailable.ToString());
				}

				writer.WriteLine(ProtocolHelper.EncodeAttributeLine(attributes));

				foreach (UpdateEditionDependency dependency in edition.EditionDependencies)
				{
					List<string> dependencyAttributes = new List<string>();
					dependencyAttributes.Add(dependency.ProjectName);
					if (protocolVersion > new Version(1, 0))
					{
						dependencyAttributes.Add(dependency.EditionGuid.ToString());
					}
					dependencyAttributes.Add(dependency.VersionCheckType.ToString());
					if (dependency.VersionCheckType == VersionCheckType.Date)
					{
						dependencyAttributes.Add(dependency.EditionDate.ToString("s"));
					}
					else
					{
						dependencyAttributes.Add(dependency.EditionVersion.ToString());
					}
					writer.WriteLine(ProtocolHelper.EncodeAttributeLine(dependencyAttributes));
				}
			}
			writer.Flush();
		}
	}
}
