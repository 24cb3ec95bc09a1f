using System;
using System.Runtime.InteropServices;

namespace ImagingShop.Services
{
	/// <summary>
	/// Tells whether the program runs elevated (as administrator under the user account control of
	/// Windows Vista and later).
	/// </summary>
	public sealed class VistaElevationService
	{
		#region Win32
		private const uint TOKEN_QUERY = 0x0008;
		private const int TokenElevation = 20;

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetCurrentProcess();

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, ref TOKEN_ELEVATION tokenInformation, int tokenInformationLength, out int returnLength);

		[DllImport("kernel32.dll")]
		private static extern bool CloseHandle(IntPtr handle);
		#endregion

		#region Properties
		/// <summary>
		/// True when the process token is elevated. Systems without user account control (Windows
		/// before Vista, and systems other than Windows, where a process has the rights of its
		/// user) count as elevated.
		/// </summary>
		/// <exception cref="VistaElevationServiceException">The token cannot be read.</exception>
		public bool IsElevated
		{
			get
			{
				if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major < 6)
					return true;

				IntPtr token;
				if (!OpenProcessToken(GetCurrentProcess(), TOKEN_QUERY, out token))
					throw new VistaElevationServiceException("OpenProcessToken failed: " + Marshal.GetLastWin32Error().ToString());
				try
				{
					TOKEN_ELEVATION elevation = new TOKEN_ELEVATION();
					int length;
					if (!GetTokenInformation(token, TokenElevation, ref elevation, Marshal.SizeOf(typeof(TOKEN_ELEVATION)), out length))
						throw new VistaElevationServiceException("GetTokenInformation failed: " + Marshal.GetLastWin32Error().ToString());
					return elevation.TokenIsElevated != 0;
				}
				finally
				{
					CloseHandle(token);
				}
			}
		}
		#endregion
	}
}
