/*
 * Exposes a COM-creatable application object that registers itself in the running object table
 * when constructed and revokes that registration on Dispose. The constructing thread gets a
 * Windows Forms synchronization context, and update-check requests from other threads are
 * forwarded to it before the check starts.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

namespace Brinotro.SoftwareUpdate.Client
{
	[ComVisible(true), Guid("B082C615-377F-47F3-9A3A-E623937DF759"), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(ICsuApplicationInterface)), ProgId("BrinotroSoftwareUpdate.Application")]
	public class CsuApplication : ICsuApplicationInterface, IDisposable
	{
		private SynchronizationContext _syncContext;
		[DllImport("Ole32.Dll")]
		public static extern int CreateBindCtx(int reserved, out System.Runtime.InteropServices.ComTypes.IBindCtx bindCtx);
		[DllImport("oleaut32.dll")]
		public static extern int RegisterActiveObject([MarshalAs(UnmanagedType.IUnknown)] object punk, ref Guid rclsid, uint dwFlags, out int pdwRegister);
		[DllImport("ole32.dll", CharSet = CharSet.Unicode)]
		public static extern int CreateItemMoniker(
			string  lpszDelim,
			string  lpszItem,
			out  System.Runtime.InteropServices.ComTypes.IMoniker ppmk);
		private int _rotId = 0;
		public CsuApplication()
		{
			// Stops Windows Forms from installing its own context automatically, so the one
			// created below stays current.
			System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
			_syncContext = new WindowsFormsSynchronizationContext();
			SynchronizationContext.SetSynchronizationContext(_syncContext);
			// GenerateGuidForType returns the class's Guid attribute value, so registration uses
			// the class identifier.
			Guid g = System.Runtime.InteropServices.Marshal.GenerateGuidForType(typeof(CsuApplication));
			// Flag 1 (ACTIVEOBJECT_WEAK) asks for a weak registration; the returned cookie is kept
			// for Revoke and left at zero if none is given.
			RegisterActiveObject(this, ref g, 1, out _rotId);
		}
		#region ICsuInterface Members
		void ICsuApplicationInterface.CheckForUpdates(bool showInterface, string discoveryLocations)
		{
			// Send blocks until the delegate has run on the constructing thread, where the
			// recursive call passes this check and starts the update check.
			if(SynchronizationContext.Current != _syncContext) {
				_syncContext.Send(delegate {
				       	((ICsuApplicationInterface)this).CheckForUpdates(showInterface, discoveryLocations);
			       	}, null);
				return;
			}
			UpdateCheckApplication.BeginUpdateCheck(showInterface, discoveryLocations);
		}
		#endregion

		#region IDisposable Members
		void  IDisposable.Dispose()
		{
			// Zero means not registered or already revoked, so a repeated Dispose does nothing.
			if (_rotId != 0) {
				System.Runtime.InteropServices.ComTypes.IBindCtx bindctx;
				CreateBindCtx(0, out bindctx);
				System.Runtime.InteropServices.ComTypes.IRunningObjectTable rot;
				bindctx.GetRunningObjectTable(out rot);
				rot.Revoke(_rotId);
				_rotId = 0;
			}
		}
		#endregion
	}
}
