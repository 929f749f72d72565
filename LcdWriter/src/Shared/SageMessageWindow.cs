/*
 * Sends a custom window message to a player window found by class and title, trying the server
 * class first and then the client class.
 */
using System;
using System.Windows.Forms;

namespace LcdWriter.Shared
{
    public class SageMessageWindow
    {
        public const string SAGE_CLASS = "SageApp";
        public const string SAGE_CLASS_CLIENT = "SageClientApp";
        public const string SAGE_WIN = "SageWin";

        public static bool SendMessage(SageMessage message)
        {
            IntPtr hwnd = NativeMethods.FindWindow(SAGE_CLASS, SAGE_WIN);
            if (hwnd == IntPtr.Zero)
            {
                hwnd = NativeMethods.FindWindow(SAGE_CLASS_CLIENT, SAGE_WIN);
            }
            
            if (hwnd != IntPtr.Zero)
            {
                // The message value travels in lParam. True means a window was found, not that it
                // acted on the message.
                NativeMethods.SendMessage(hwnd, WM.SAGE, IntPtr.Zero, new IntPtr((int)message));
                return true;
            }

            return false;
        }
    }
}
