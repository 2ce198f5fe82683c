/*
 * Chooses whether editions are ordered and matched by Version or by Date.
 */
using System;

namespace Brinotro.SoftwareUpdate.Model
{
	public enum VersionCheckType
	{
		Version,
		Date
	}
}
