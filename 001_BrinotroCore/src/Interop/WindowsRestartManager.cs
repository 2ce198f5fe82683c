#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace Brinotro.Core.Interop
{
	/// <summary>
	/// Static wrappers over the Windows restart and recovery calls. On systems where IsSupported is
	/// false, every call is skipped and reports success or "not recovering" instead of failing.
	/// </summary>
	public class WindowsRestartManager
	{
		/// <summary>
		/// Native entry points, kept private so callers always pass through the IsSupported check
		/// first.
		/// </summary>
		private class NativeMethods
		{
			/*
			 * Registers the calling application for restart. The command line
			 * does not include the name of the application or any restart
			 * information registered by using the 
			 *  RegisterApplicationRestart function.
			 * <code>   uint result = RegisterApplicationRestart("", ApplicationRestartFlags.NONE);</code>
			 */
			[DllImport("kernel32", CharSet=CharSet.Auto)]
			internal static extern uint RegisterApplicationRestart(
				string lpszCommandLine, ApplicationRestartFlags flags);


			[DllImport("kernel32.dll")]
			internal static extern uint RegisterApplicationRecoveryCallback(
				IntPtr pRecoveryCallback, IntPtr pvParameter, int dwPingInterval, int dwFlags);


			[DllImport("kernel32.dll")]
			internal static extern uint ApplicationRecoveryInProgress(
				out bool pbCancelled);


			[DllImport("kernel32.dll")]
			internal static extern uint ApplicationRecoveryFinished(
				bool bSuccess);
		}

		/// <summary>
		/// Registers the calling application for restart. The command line
		/// does not include the name of the application or any restart
		/// information registered by using the 
		/// <see cref="RegisterApplicationRestart"/>
		/// function.
		/// 
		/// </summary>
		/// <param name="lpszCommandLine">the command line for the restart. 
		/// you should not include your application name in the command line.
		/// If the size of the command line exceeds RESTART_MAX_CMD_LINE 
		/// characters, the application cannot be restarted. Use an empty string
		/// ("") if you do not want to specify a start command.</param>
		/// <param name="flags">A set of bit flags that indicate the conditions under
		/// which the application is to be restarted.</param>
		/// returns S_OK if the call succeeded, or an HRESULT indicating any error that occurred.
		/// <seealso cref="http://msdn2.microsoft.com/En-US/library/aa376296.aspx">RegisterApplicationRestart function</seealso>
		public static uint RegisterApplicationRestart(
			string lpszCommandLine, ApplicationRestartFlags flags)
		{
			// Returns 0 (S_OK) without registering when unsupported, so callers cannot tell a
			// skipped registration from a successful one.
			if (IsSupported)
				return NativeMethods.RegisterApplicationRestart(lpszCommandLine, flags);
			else
				return 0; // system is not supported
		}

		/// <summary>
		/// Registers the calling application for recovery.
		/// </summary>
		/// <param name="pRecoveryCallback">Type: APPLICATION_RECOVERY_CALLBACK. A function to call when
		///	the application needs recovery. Passing a null pointer indicates no recovery
		/// callback related to use of this DLL.</param>
		/// <param name="pvParameter">Type: PVOID. A parameter to pass to the callback function
		/// when pRecoveryCallback is called. May be a null pointer.</param>
		/// <param name="dwPingInterval">Type: DWORD. The number of milliseconds for which the
		/// operating system waits for a response from the callback function
		/// before determining that the application is not recovering. If
		/// dwPingInterval is zero, the default is 5 seconds.</param>
		/// <returns>If the function succeeds, it returns S_OK. Otherwise, it
		/// returns an HRESULT that indicates the cause of the error.</returns>
		public static uint RegisterApplicationRecoveryCallback(
			ApplicationRecoveryCallback pRecoveryCallback,
			IntPtr pvParameter,
			int dwPingInterval)
		{
			// The function pointer comes from the delegate, but only the pointer is kept by the
			// native side. The caller must keep the delegate alive for as long as it stays
			// registered, or it may be collected.
			if (IsSupported)
				return NativeMethods.RegisterApplicationRecoveryCallback(
					Marshal.GetFunctionPointerForDelegate(pRecoveryCallback),
					pvParameter,
					dwPingInterval,
					0);
			else
				return 0; // system is not supported
		}

		/// <summary>
		/// Indicates whether the calling application is currently in the
		/// process of recovering data.
		/// </summary>
		/// <returns>
		/// true indicates that the calling application is recovering
		///		data. false indicates that the calling application is not
		///		currently recovering data.
		/// </returns>
		public static bool ApplicationRecoveryInProgress()
		{
			// Stays false if the native call fails or is skipped.
			bool cancelled = false;

			// Despite the method name, the value returned is the native "cancelled" out value, and
			// only when the call returns 0. Any failure gives false.
			if (IsSupported && (NativeMethods.ApplicationRecoveryInProgress(out cancelled) == 0))
				return cancelled;
			else
				return false; // system is not supported
		}

		/// <summary>
		/// Indicates that the application has finished its data recovery. 
		/// </summary>
		/// <param name="bSuccess">true indicates that the application has recovered its data
		///		successfully. false indicates that the application has failed to
		///		recover its data.</param>
		/// <returns>If the function succeeds, it returns S_OK. Otherwise, it
		/// returns an HRESULT that indicates the cause of the error.</returns>
		public static uint ApplicationRecoveryFinished(bool bSuccess)
		{
			// Unsupported systems report 0 (S_OK) here as well.
			if (IsSupported)
				return NativeMethods.ApplicationRecoveryFinished(bSuccess);
			else
				return 0; // system is not supported
		}

		/// <summary>
		/// Gets a value whether or not Application Restart and Recovery are supported.
		/// </summary>
		/// <returns>True, if Application Restart and Recovery are supported.
		/// False, otherwise.</returns>
		public static bool IsSupported
		{
			// Any non-Unix platform with major version 6 or higher counts as supported. For
			// example, 5.1 gives false and 6.0 gives true.
			get
			{
				// Mono on Unix reports PlatformID.Unix, and kernel32 cannot be loaded there.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
					return false;
				else
					return (Environment.OSVersion.Version.Major > 5);
			}
		}
	}
}
