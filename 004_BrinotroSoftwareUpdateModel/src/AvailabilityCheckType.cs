/*
 * Four kinds of availability check: by version, date, text, or existence.
 */
using System;

namespace Brinotro.SoftwareUpdate.Model
{
	public enum AvailabilityCheckType
	{
		Version,
		Date,
		Text,
		Exists
	}
}
