/*
 * Extracts the 12-bit command held in bits 16 to 27 of lParam.
 */
using System.Windows.Forms;
using System;

namespace LcdWriter.Shared
{
    public class WindowsMessage
    {
        public static int GET_APPCOMMAND_LPARAM(IntPtr lParam)
        {
            // through long, so a 64-bit lParam with bit 31 set is cut to 32 bits instead of overflowing
            return ((int)(long)lParam >> 16) & 0xfff;
        }
    }
}
