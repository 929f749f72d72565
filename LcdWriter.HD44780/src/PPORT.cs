/*
 * Wraps the Out32 and Inp32 exports for port I/O; both Write overloads swallow every exception, so
 * a missing DLL or a failed write goes unnoticed by callers.
 */
using System.Runtime.InteropServices;

namespace LcdWriter
{
	public class PPORT
	{
		[DllImport("inpout32.dll", EntryPoint = "Out32")]
		public static extern void Output(int address, int value);
		
		[DllImport("inpout32.dll", EntryPoint = "Inp32")]
		public static extern int Input(int address);

		public PPORT()
		{
		}
		
		public void Write(int address, byte value) {
			try {
				PPORT.Output(address,System.Convert.ToInt32(value));
			}
			catch {}
		}

		public void Write(int address, int value) {
			try {
				PPORT.Output(address,value);
			}
			catch {}
		}
	}
}
