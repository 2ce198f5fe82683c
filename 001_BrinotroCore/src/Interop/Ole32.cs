/*
 * P/Invoke declarations for three OLE functions: creating a bind context, registering an object in
 * the running object table, and creating an item moniker. Each returns its HRESULT as an int.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Brinotro.Core.Interop
{
	public class Ole32
	{
		[DllImport("Ole32.Dll")]
		public static extern int CreateBindCtx(
			int reserved,               // 0
			out IBindCtx bindCtx        // bind context - passed to GetDisplayName
		);

		[DllImport("oleaut32.dll")]
		public static extern int RegisterActiveObject(
			[MarshalAs(UnmanagedType.IUnknown)] object punk,
			ref Guid rclsid,
			uint dwFlags,
			out int pdwRegister
		);

		[DllImport("ole32.dll", CharSet = CharSet.Unicode)]
		public static extern int CreateItemMoniker(
			string lpszDelim,           // delim 
			string lpszItem,            // item name
			out IMoniker ppmk
		);
	}
}
