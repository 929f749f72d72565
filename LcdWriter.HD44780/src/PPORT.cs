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
		
		public void wc(int p, byte d) {
			try {
				PPORT.Output(p,System.Convert.ToInt32(d));
			}
			catch {}
		}

		public void wc(int p, int d) {
			try {
				PPORT.Output(p,d);
			}
			catch {}
		}
	}
}
