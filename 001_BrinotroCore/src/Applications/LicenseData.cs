/*
 * Holds license details in a layout meant for passing to and from native code, with each text
 * value kept in a fixed-length character buffer that ends at its first null character. Create sets
 * nSize and allocates every buffer at its declared length, and each getter turns one buffer into a
 * string through CharArrayToString.
 */
using System;
using System.Runtime.InteropServices;
using Brinotro.Core.Interop;

namespace Brinotro.Core.Applications {
	public struct LicenseData {
		public int nSize;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] cProductName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] cCompanyName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] cCustomerName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] cCustomerEmail;

		public SYSTEMTIME licenseDate;

		public bool bIsUpdateSubscription;
		public SYSTEMTIME updateExpiration;

		public bool bIsProductSubscription;
		public SYSTEMTIME productExpiration;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] cId;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] cProductCode;

		/// <summary>
		/// A struct made with default or new LicenseData() has nSize 0 and counts as empty, while
		/// one made by Create has nSize 700 and does not.
		/// </summary>
		public bool IsEmpty { get { return nSize == 0; } }

		public string CharArrayToString(char[] chars) {
			String s = new String(chars);

			// Text stops at the first null, so {'A','b','\0','x'} gives "Ab"; a buffer with no
			// null comes back whole.
			int index = s.IndexOf('\0');

			if (index >= 0)
				s = s.Substring(0, index);

			return s;
		}

		public string GetCompanyName() {
			return CharArrayToString(cCompanyName);
		}

		public string GetProductName() {
			return CharArrayToString(cProductName);
		}

		public string GetCustomerName() {
			return CharArrayToString(cCustomerName);
		}

		public string GetCustomerEmail() {
			return CharArrayToString(cCustomerEmail);
		}

		public string GetId() {
			return CharArrayToString(cId);
		}

		public string GetProductCode() {
			return CharArrayToString(cProductCode);
		}

		/// <summary>
		/// New char arrays are zero-filled, so every getter returns an empty string until data is
		/// copied into its buffer.
		/// </summary>
		public static LicenseData Create() {
			return new LicenseData() {
				nSize = 700,
				cProductName = new char[128],
				cCompanyName = new char[128],
				cCustomerName = new char[128],
				cCustomerEmail = new char[128],
				cId = new char[64],
				cProductCode = new char[64]
			};
		}
	}
}
