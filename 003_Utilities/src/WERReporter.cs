/*
 * Declares P/Invoke bindings to the Windows Error Reporting API, with the enums and flag values
 * those calls take. A report is built on one handle: WerReportCreate fills the handle passed by
 * ref, WerReportSetParameter and WerReportAddDump add to it, and WerReportSubmit sends it.
 * WerRegisterFile takes no report handle and is called on its own.
 */
using System.Runtime.InteropServices;

namespace Utilities
{
	/// <summary>
	/// Unmanaged API declaration.
	/// </summary>
	public static class WER
	{
		#region Constants

        /// <summary>
        /// Bit flags for the dwFlags arguments; they combine with bitwise OR, so passing both gives
        /// 3.
        /// </summary>
        public const int WER_FILE_DELETE_WHEN_DONE = 0x00000001;
        public const int WER_FILE_ANONYMOUS_DATA   = 0x00000002;

		#endregion

		#region Function Imports

		/// <summary>
		/// Each import returns an HRESULT as int, where zero or above means success; SetLastError
		/// lets Marshal.GetLastWin32Error read the error after a call.
		/// </summary>
		[DllImport("wer.dll", CharSet=CharSet.Unicode, SetLastError=true)]
		public static extern int WerReportCreate(string pwzEventType, WER_REPORT_TYPE repType, System.IntPtr pReportInformation, ref System.IntPtr phReportHandle);
        [DllImport("wer.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WerReportSetParameter(System.IntPtr hReportHandle, int dwparamID, string pwzName, string pwzValue);
        [DllImport("wer.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WerReportAddDump(System.IntPtr hReportHandle, System.IntPtr hProcess, System.IntPtr hThread,
            WER_DUMP_TYPE dumpType, System.IntPtr pExceptionParam, System.IntPtr pDumpCustomOptions, int dwFlags);
        [DllImport("wer.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WerReportSubmit(System.IntPtr hReportHandle, WER_CONSENT consent, int dwFlags, ref System.IntPtr pSubmitResult);
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WerRegisterFile(string pwzFile, WER_REGISTER_FILE_TYPE regFileType, int dwFlags);

		#endregion
	}

    /// <summary>
    /// Members without values count up from zero, so WerReportNonCritical is 0 and WerReportInvalid
    /// is 5; in the other enums the trailing Max member is one past the last explicit value.
    /// </summary>
    public enum WER_REPORT_TYPE
    {
        WerReportNonCritical,
        WerReportCritical,
        WerReportApplicationCrash,
        WerReportApplicationHange,
        WerReportKernel,
        WerReportInvalid
    }
    public enum WER_DUMP_TYPE
    {
        WerDumpTypeMicroDump = 1,
        WerDumpTypeMiniDump = 2,
        WerDumpTypeHeapDump = 3,
        WerDumpTypeMax
    }
    public enum WER_CONSENT
    {
        WerConsentNotAsked = 1,
        WerConsentApproved = 2,
        WerConsentDenied = 3,
        WerConsentAlwaysPrompt = 4,
        WerConsentMax
    }
    public enum WER_REGISTER_FILE_TYPE
    {
        WerRegFileTypeUserDocument = 1,
        WerRegFileTypeOther = 2
    }
}
