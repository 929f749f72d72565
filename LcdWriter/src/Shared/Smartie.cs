/*
 * Loads a native display driver DLL at run time and binds each DISPLAYDLL_ export it finds to a
 * delegate. Each public member forwards to its delegate. When that export is missing, it does
 * nothing or returns a fallback value. Dispose frees the library, and after that the bound
 * delegates point into unloaded code.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace LcdWriter.Shared
{

	public class Smartie : IDisposable
	{
		#region WinAPI Imports

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern IntPtr LoadLibrary(string lpFileName);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern bool FreeLibrary(IntPtr hModule);

		[DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

		#endregion

		#region Delegates

		/// <summary>
		/// These signatures mirror the driver exports, and the exports that return text give back
		/// pointers that are read as ANSI strings.
		/// </summary>
		internal delegate IntPtr dDriverName();
		internal delegate IntPtr dUsage();
		internal delegate IntPtr dInitialize(byte x_size, byte y_size, string startparam, out bool ok);
		internal delegate void dDone();
		internal delegate void dSetBacklight(bool on);
		internal delegate void dSetContrast(byte val);
		internal delegate void dSetBrightness(byte val);
		internal delegate void dWrite(byte[] buffer);
		internal delegate void dSetPosition(byte x, byte y);
		internal delegate void dCustomChar(byte ascii, byte[] bitmap);
		internal delegate byte dCustomCharIndex(byte index);

		#endregion

		private bool _disposed = false;
		private dDriverName _driverName;
		private dUsage _usage;
		private dInitialize _init;
		private dDone _done;
		private dSetBacklight _setBacklight;
		private dSetContrast _setContrast;
		private dSetBrightness _setBrightness;
		private dWrite _write;
		private dSetPosition _setPosition;
		private dCustomChar _customChar;
		private dCustomCharIndex _customCharIndex;

		/// <summary>
		/// PtrToStringAnsi copies the driver's text into a new managed string on each read, and a
		/// missing export yields an empty string.
		/// </summary>
		public string DriverName
		{
			get
			{
				if (_driverName != null)
				{
					IntPtr driverNamePtr = _driverName();
					string driverName = Marshal.PtrToStringAnsi(driverNamePtr);
					return driverName;
				}
				return string.Empty;
			}
		}
		public string Usage
		{
			get
			{
				if (_usage != null)
				{
					IntPtr usagePtr = _usage();
					return Marshal.PtrToStringAnsi(usagePtr);
				}
				return string.Empty;
			}
		}

		private IntPtr hModule = IntPtr.Zero;
		public Smartie(string displayDllPath)
		{
			// LoadLibrary returns zero on failure, and SetLastError on the import lets the
			// constructor report the Windows error code through Win32Exception.
			hModule = LoadLibrary(displayDllPath);
			if (hModule != IntPtr.Zero)
			{
				IntPtr driverNameAddr = GetProcAddress(hModule, "DISPLAYDLL_DriverName");
				IntPtr usageAddr = GetProcAddress(hModule, "DISPLAYDLL_Usage");
				IntPtr initAddr = GetProcAddress(hModule, "DISPLAYDLL_Init");
				IntPtr doneAddr = GetProcAddress(hModule, "DISPLAYDLL_Done");
				IntPtr setBacklightAddr = GetProcAddress(hModule, "DISPLAYDLL_SetBacklight");
				IntPtr setContrastAddr = GetProcAddress(hModule, "DISPLAYDLL_SetContrast");
				IntPtr setBrightnessAddr = GetProcAddress(hModule, "DISPLAYDLL_SetBrightness");
				IntPtr writeAddr = GetProcAddress(hModule, "DISPLAYDLL_Write");
				IntPtr setPositionAddr = GetProcAddress(hModule, "DISPLAYDLL_SetPosition");
				IntPtr customCharAddr = GetProcAddress(hModule, "DISPLAYDLL_CustomChar");
				IntPtr customCharIndexAddr = GetProcAddress(hModule, "DISPLAYDLL_CustomCharIndex");

				// GetProcAddress returns zero for any export the DLL lacks, so only the exports
				// present get a delegate. The rest stay null, and their wrapper members fall back.
				if (driverNameAddr != IntPtr.Zero)
					_driverName = Marshal.GetDelegateForFunctionPointer(driverNameAddr, typeof(dDriverName)) as dDriverName;
				if (usageAddr != IntPtr.Zero)
					_usage = Marshal.GetDelegateForFunctionPointer(usageAddr, typeof(dUsage)) as dUsage;
				if (initAddr != IntPtr.Zero)
					_init = Marshal.GetDelegateForFunctionPointer(initAddr, typeof(dInitialize)) as dInitialize;
				if (doneAddr != IntPtr.Zero)
					_done = Marshal.GetDelegateForFunctionPointer(doneAddr, typeof(dDone)) as dDone;
				if (setBacklightAddr != IntPtr.Zero)
					_setBacklight = Marshal.GetDelegateForFunctionPointer(setBacklightAddr, typeof(dSetBacklight)) as dSetBacklight;
				if (setContrastAddr != IntPtr.Zero)
					_setContrast = Marshal.GetDelegateForFunctionPointer(setContrastAddr, typeof(dSetContrast)) as dSetContrast;
				if (setBrightnessAddr != IntPtr.Zero)
					_setBrightness = Marshal.GetDelegateForFunctionPointer(setBrightnessAddr, typeof(dSetBrightness)) as dSetBrightness;
				if (writeAddr != IntPtr.Zero)
					_write = Marshal.GetDelegateForFunctionPointer(writeAddr, typeof(dWrite)) as dWrite;
				if (setPositionAddr != IntPtr.Zero)
					_setPosition = Marshal.GetDelegateForFunctionPointer(setPositionAddr, typeof(dSetPosition)) as dSetPosition;
				if (customCharAddr != IntPtr.Zero)
					_customChar = Marshal.GetDelegateForFunctionPointer(customCharAddr, typeof(dCustomChar)) as dCustomChar;
				if (customCharIndexAddr != IntPtr.Zero)
					_customCharIndex = Marshal.GetDelegateForFunctionPointer(customCharIndexAddr, typeof(dCustomCharIndex)) as dCustomCharIndex;
			}
			else
			{
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
		}

		public string Initialize(byte x_size, byte y_size, string startparam, out bool ok)
		{
			// The pointer the driver returns is read as an ANSI message, and ok reports success.
			// Without the export, ok is false and a fixed message is returned.
			if (_init != null)
			{
				IntPtr err = _init(x_size, y_size, startparam, out ok);
				return Marshal.PtrToStringAnsi(err);
			}
			ok = false;
			return "Failed to Initialize";
		}
		public void Done()
		{
			if (_done != null)
			{
				_done();
			}
		}
		public void SetBacklight(bool on)
		{
			if (_setBacklight != null)
			{
				_setBacklight(on);
			}
		}
		public void SetContrast(byte val)
		{
			if (_setContrast != null)
			{
				_setContrast(val);
			}
		}
		public void SetBrightness(byte val)
		{
			if (_setBrightness != null)
			{
				_setBrightness(val);
			}
		}

		public void Write(byte character)
		{
			// the driver takes a zero-terminated string
			byte[] characters = new byte[] { character, 0 };
			Write(characters);
		}

		/// <summary>
		/// The buffer is passed unchanged; unlike the string overload, no terminating zero is
		/// appended here.
		/// </summary>
		public void Write(byte[] buffer)
		{
			if (_write != null)
			{
				_write(buffer);
			}
		}

		public void Write(string text)
		{
			if (_write != null)
			{
				ASCIIEncoding ae = new ASCIIEncoding();
				// ASCIIEncoding turns characters outside ASCII into '?', and the appended "\0"
				// adds the terminator; for example, "Hi" becomes the bytes 48 69 00 in hex.
				byte[] characters = ae.GetBytes(text + "\0");
				this.Write(characters);
			}
		}

		/// <summary>
		/// The coordinates are passed straight through, and the driver interprets their origin and
		/// range.
		/// </summary>
		public void SetPosition(byte x, byte y)
		{
			if (_setPosition != null)
			{
				_setPosition(x, y);
			}
		}


		public void CustomChar(byte ascii, byte[] bitmap)
		{
			if (_customChar != null)
			{
				_customChar(ascii, bitmap);
			}
		}
		public byte CustomCharIndex(byte index)
		{
			if (_customCharIndex != null)
			{
				return _customCharIndex(index);
			}
			// Without the export the index is returned unchanged, so 3 maps to 3.
			return index;
		}

		protected void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				// hModule is zeroed after FreeLibrary and _disposed is set, so a second Dispose
				// does nothing.
				if (hModule != IntPtr.Zero)
				{
					FreeLibrary(hModule);
					hModule = IntPtr.Zero;
				}
				_disposed = true;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
