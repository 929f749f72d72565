using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SageLcdWriter
{
    public class KeyPress
    {
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        private readonly Keys key;
        private readonly Keys[] modifiers;

        public KeyPress(Keys key, bool shift, bool control, bool alt, bool windows)
        {
            this.key = key;
            modifiers = Array.FindAll(new Keys[] { shift ? Keys.ShiftKey : Keys.None, control ? Keys.ControlKey : Keys.None, alt ? Keys.Menu : Keys.None, windows ? Keys.LWin : Keys.None }, k => k != Keys.None);
        }

        public void SendKey()
        {
            foreach (Keys modifier in modifiers)
                keybd_event((byte)modifier, 0, 0, UIntPtr.Zero);
            keybd_event((byte)key, 0, 0, UIntPtr.Zero);
            keybd_event((byte)key, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            for (int i = modifiers.Length - 1; i >= 0; i--)
                keybd_event((byte)modifiers[i], 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
        }
    }
}
