/*
 * Decides through the Terminal Services API whether the process runs in the active console
 * session, which SessionAggregator checks before connecting to the service.
 */
using System;
using System.Runtime.InteropServices;

namespace LcdWriter
{
	enum WTSInfoClass
	{
		WTSInitialProgram,
		WTSApplicationName,
		WTSWorkingDirectory,
		WTSOEMId,
		WTSSessionId,
		WTSUserName,
		WTSWinStationName,
		WTSDomainName,
		WTSConnectState,
		WTSClientBuildNumber,
		WTSClientName,
		WTSClientDirectory,
		WTSClientProductId,
		WTSClientHardwareId,
		WTSClientAddress,
		WTSClientDisplay,
		WTSClientProtocolType
	}

	class Utility
	{
		public const int WTS_CURRENT_SERVER_HANDLE = -1;
		public const int WTS_CURRENT_SESSION = 1;

		[DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformation")]
		public static extern bool WTSQuerySessionInformation(
		   IntPtr hServer, int sessionId, WTSInfoClass wtsInfoClass, out IntPtr
		   ppBuffer, out uint pBytesReturned);

		[DllImport("Kernel32.dll", EntryPoint = "WTSGetActiveConsoleSessionId")]
		public static extern int WTSGetActiveConsoleSessionId();

		[DllImport("wtsapi32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = false)]
		public static extern void WTSFreeMemory(IntPtr memory);

		/// <summary>
		/// Compares this process's session id with the active console session id; a mismatch means
		/// a remote session. Any exception while querying or reading the id counts as running
		/// locally.
		/// </summary>
		internal static bool GetRunningLocally()
		{
			IntPtr buffer = IntPtr.Zero;
			uint bytesReturned;
			int sessionId;
			
			try
			{
				// get the current session id
				WTSQuerySessionInformation(System.IntPtr.Zero, Utility.WTS_CURRENT_SERVER_HANDLE,
					WTSInfoClass.WTSSessionId, out buffer, out bytesReturned);
				sessionId = Marshal.ReadInt32(buffer);
			}
			catch
			{
				return true;
			}
			finally
			{
				// Runs on both the success and the failure path, before the return in the catch
				// completes.
				WTSFreeMemory(buffer);
				buffer = System.IntPtr.Zero;
			}

			// if we are running in a remote session, return false
			int consoleId = WTSGetActiveConsoleSessionId();
			if (consoleId != sessionId) 
				return false;

			// this app is running locally
			return true;
	}


	}
}
