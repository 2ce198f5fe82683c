using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using Brinotro.Core.Interop;

namespace Brinotro.Core.Applications
{
    public class BrinotroLicensing
    {
        #region PInvoke

        /// <summary>
        /// Examines the given string to determine is it a validly-formed Brinotro license.
        /// </summary>
        /// <param name="lpszData">License data to validate.</param>
        /// <returns>true if the data string is a valid license; false otherwise. To determine the
        /// reason the license was invalid, call GetLastErrorCode to retrieve a more precise code. </returns>
        [DllImport("CBLicMgr.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "LicenseStringIsValid")]
        public static extern bool LicenseStringIsValid(
            [MarshalAs(UnmanagedType.LPStr)] string lpszData);

        /// <summary>
        /// Installs a license from a certificate string.
        /// </summary>
        /// <param name="lpcstrLicenseData">License data to install.</param>
        /// <returns>true if an equally valid, or more recent version of the license already exists,
        /// or if the license is accepted and installed; false otherwise. To determine the reason a certificate
        /// was not installed, call GetLastErrorCode to retrieve a more precise code. </returns>
        [DllImport("CBLicMgr.dll", EntryPoint = "InstallLicense")]
        public static extern bool InstallLicense(
            [MarshalAs(UnmanagedType.LPStr)] string lpcstrLicenseData);

        /// <summary>
        /// Determines if a given product and/or all of its ancestor product codes
        /// are licensed.
        /// </summary>
        /// <param name="lpszProductCode">Product ID to determine licensed status.</param>
        /// <returns>true if the product is licensed; false otherwise.</returns>
        [DllImport("CBLicMgr.dll", EntryPoint = "ProductIsLicensed")]
        public static extern bool ProductIsLicensed(
            [MarshalAs(UnmanagedType.LPStr)] string lpszProductCode);

        /// <summary>
        /// Determines if updates to a given product and/or its ancestor product codes
        /// are licensed. This method determines if any license has been granted upgrade
        /// protection.
        /// </summary>
        /// <param name="lpszProductCode">Product ID to determine licensed status.</param>
        /// <returns>true if updates to the product are licensed; false otherwise.</returns>
        [DllImport("CBLicMgr.dll", EntryPoint = "ProductUpdatesAreLicensed")]
        public static extern bool ProductUpdatesAreLicensed(
            [MarshalAs(UnmanagedType.LPStr)] string lpszProductCode);

        /// <summary>
        /// Determines if a given product family behaves of a license key for individual
        /// products contained in a given family.
        /// </summary>
        /// <param name="lpszFamilyCode">Product ID to determine licensed status.</param>
        /// <returns>true if the product is in a licensed family; false otherwise.</returns>
        [DllImport("CBLicMgr.dll", EntryPoint = "ProductFamilyIsLicensed")]
        public static extern bool ProductFamilyIsLicensed(
            [MarshalAs(UnmanagedType.LPStr)] string lpszFamilyCode);

        /// <summary>
        ///  Retrieves a machine-unique identifier based on volume information from
        ///  the specified drive. Card providers have the option to either accept this
        ///  value as is, or transform it in way such that the results remain consistent,
        ///  but are not traceable back to this particular volume. This may be important
        ///  for networked machines with a common licensing key.
        /// </summary>
        /// <param name="lpszIdentifier">A pre-allocated string buffer to receive
        /// the identifier for the specified drive. Note: The caller should be able
        /// to handle failure cases where the specified drive cannot be found on
        /// the system, as this method does no verification of any variety.</param>
        [DllImport("CBLicMgr.dll", EntryPoint = "GetMachineIdentifier")]
        public static extern bool GetMachineIdentifier(
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpszIdentifier);

        /// <summary>
        /// Determines if the specified machine identifier has been predefined as a
        /// verified activation on the specified machine. It is generally safe to
        /// delay verification without compromising much of the licensing strength
        /// behind an application, and as such, it is suggested that you only call
        /// this method on startup to determine if the user is allowed to skip the
        /// verification process on-line.
        /// </summary>
        /// <param name="lpszProductCode">The product ID that is currently being verified.</param>
        /// <param name="lpszIdentifier">A machine identifier, based on the return value
        /// of machine identifier.</param>
        /// <returns>true if the machine identification is found in the predefined store
        /// for the specified product; false otherwise.</returns>
        [DllImport("CBLicMgr.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "IsLicenseVerified")]
        public static extern bool IsLicenseVerified(
            [MarshalAs(UnmanagedType.LPStr)] string lpszProductCode,
            [MarshalAs(UnmanagedType.LPStr)] string lpszIdentifier);

        /// <summary>
        /// Determines if the specified machine identifier is a valid activation for
        /// the specified product code. If the code is valid, the identifier is permanently
        /// tied to this license, such that no other identifiers can verify the license
        /// without first calling the DisableLicense method.
        /// </summary>
        /// <param name="lpszProductCode">The product ID that is currently being verified.</param>
        /// <param name="lpszIdentifier">A machine identifier, based on the return value
        /// of machine identifier.</param>
        /// <param name="lpszVerificationCode">The activation code provided to
        /// the end user. If you must break this value into smaller components,
        /// please remove the on any dashes embedded into it first.</param>
        /// <returns>true if the machine is activated, or a verification string is
        /// accepted for the given identifier; false otherwise.</returns>
        [DllImport("CBLicMgr.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "VerifyLicense")]
        public static extern bool VerifyLicense(
            [MarshalAs(UnmanagedType.LPStr)] string lpszProductCode,
            [MarshalAs(UnmanagedType.LPStr)] string lpszIdentifier,
            [MarshalAs(UnmanagedType.LPStr)] string lpszVerificationCode);

        /// <summary>
        /// Disables a given activation on the specified machine.
        /// </summary>
        /// <param name="lpszProductCode">The product ID that is currently being verified.</param>
        /// <param name="lpszIdentifier">A machine identifier that exactly matches the
        /// identifier that the verification code was based on.</param>
        /// <param name="lpszVerificationCode">The activation code provided to the end 
        /// user that was originally used to activate this machine. If you 
        /// must break this value into smaller components, please remove the 
        /// on any dashes embedded into it first.</param>
        /// <returns>true if the machine is successfully deactivated. false if the
        /// activation code and machine identifier are not associated with one
        /// another or do not match an activated license.</returns>
        [DllImport("CBLicMgr.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "DisableLicense")]
        public static extern bool DisableLicense(
            [MarshalAs(UnmanagedType.LPStr)] string lpszProductCode,
            [MarshalAs(UnmanagedType.LPStr)] string lpszIdentifier,
            [MarshalAs(UnmanagedType.LPStr)] string lpszVerificationCode);

        /// <summary>
        /// Retrieves a null-terminating string containing the ID of an
        /// installed license that covers the given product code.
        /// </summary>
        /// <param name="lpszProductCode">Product ID for a particular license crafted for 
        /// this application.</param>
        /// <param name="lpszLastLicenseId">Last licenseID ID This value is required in order 
        /// to traverse a list of available licenses.</param>
        /// <param name="lpszLicenseId">An empty, but pre-allocated string buffer to receive
        /// the data requested. The caller can use this API to test the availability 
        /// of a license by providing an empty string here. </param>
        /// <param name="bCurrentOnly">true to include only current licenses in the search;
        /// false to include expired licenses as well.</param>
        /// <returns>true if a license ID is found that authorizes the 
        /// given Product code; false if no such license exists.</returns>
        [DllImport("CBLicMgr.dll", EntryPoint = "GetNextLicenseId")]
        public static extern bool GetNextLicenseId(
            [MarshalAs(UnmanagedType.LPStr)] string lpszProductCode,
            [MarshalAs(UnmanagedType.LPStr)] string lpszLastLicenseId,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpszLicenseId,
            [MarshalAs(UnmanagedType.Bool)] bool bCurrentOnly);

        /// <summary>
        /// pLicenseData is passed by ref, so the native side fills the caller's LicenseData
        /// structure.
        /// </summary>
        [DllImport("CBLicMgr.dll", EntryPoint = "GetLicenseInfo")]
        public static extern bool GetLicenseInfo(
            [MarshalAs(UnmanagedType.LPStr)] string lpszProductCode,
            [MarshalAs(UnmanagedType.LPStr)] string lpszLicenseId,
            ref LicenseData pLicenseData);

        /// <summary>
        /// Determines if a time-based license has expired previously. It is
        /// recommend that you call this method at application startup in the
        /// event the application has been running long enough to span the 
        /// license expiration.
        /// </summary>
        /// <param name="lpszProductCode">A valid product code.</param>
        /// <param name="lpszIdentifier">The machine identifier as determined
        /// from a call to GetMachineIdentifier.</param>
        /// <returns>true if a license has expired.</returns>
        [DllImport("CBLicMgr.dll", EntryPoint = "IsProbationExpired")]
        public static extern bool IsProbationExpired(
            [MarshalAs(UnmanagedType.LPStr)] string lpszProductCode,
            [MarshalAs(UnmanagedType.LPStr)] string lpszIdentifier);

        /// <summary>
        /// Retrieves the last error code from the license manager, describes why a
        /// particular API function failed. If the return value is zero, there
        /// is no error.
        /// </summary>
        [DllImport("CBLicMgr.dll", EntryPoint = "GetLastErrorCode")]
        public static extern uint GetLastErrorCode();
        #endregion //PInvoke

        #region private methods
        private static int _initCount = 0;

        private static string SharedLibraryName
        {
            get
            {
                // Builds the path <Common Program Files>\Brinotro\Shared Files\CBLicMgr.dll.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + Path.DirectorySeparatorChar + "Brinotro" + Path.DirectorySeparatorChar + "Shared Files" + Path.DirectorySeparatorChar + "CBLicMgr.dll";
            }
        }
        /// <summary>
        /// Initializes the Brinotro license module from its default location.
        /// </summary>
        public static void Initialize()
        {
            Initialize(SharedLibraryName);
        }
        #endregion //private methods

        #region public methods
        /// <summary>
        /// There is one shared module handle for the whole process.
        /// </summary>
        private static IntPtr _hLibrary = IntPtr.Zero;

        /// <summary>
        /// Initializes the Brinotro license module.
        /// </summary>
        public static void Initialize(string libraryFilename)
        {
            // Only the first call loads the library; later calls just raise the count, and a
            // failed load leaves the handle at zero.
            if (_hLibrary == IntPtr.Zero)
                _hLibrary = Kernel32.LoadLibrary(libraryFilename);

            _initCount += 1;
        }
        /// <summary>
        /// Uninitializes the Brinotro license module.
        /// </summary>
        public static void Uninitialize()
        {
            // The library is freed on the first Uninitialize call whatever _initCount holds; the
            // count does not keep it loaded.
            if (_hLibrary != IntPtr.Zero)
            {
                Kernel32.FreeLibrary(_hLibrary);
                _hLibrary = IntPtr.Zero;
            }

            // The count never goes below zero, so extra Uninitialize calls do nothing to it.
            if (_initCount > 0)
                _initCount -= 1;
        }
        #endregion //public methods
    }
}
