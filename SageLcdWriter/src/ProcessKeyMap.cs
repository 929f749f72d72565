using System;
using System.Windows.Forms;
using LcdWriter.SDK;
using LcdWriter.Shared;

namespace SageLcdWriter
{
    public class ProcessKeyMap
    {
        public string ProcessName { get; set; }

        /// <summary>
        /// Repeated presses of a digit within SageWriterSettings.TripleTapDelay step through its letters.
        /// </summary>
        public bool EnableTripleTap { get; set; }

        public SerializableDictionary<RemoteKeys, KeyAction> Actions { get; set; }

        public ProcessKeyMap()
        {
            ProcessName = string.Empty;
            Actions = new SerializableDictionary<RemoteKeys, KeyAction>();
        }
    }

    public enum ActionType
    {
        KeyPress,
        Message,
        RunProcess,
        System,
        MouseClick
    }

    [Flags]
    public enum KeyModifier
    {
        Shift = 1,
        Control = 2,
        Alt = 4,
        Windows = 8
    }

    public enum SystemActions
    {
        CloseApplication,
        FullScreen,
        Minimize,
        Restore,
        RestoreFullScreenToggle,
        MediaCenter,
        Eject,
        Standby,
        Hibernate,
        ResetDisplay,
        TurnOnDisplay,
        Shutdown
    }

    public enum ClickType
    {
        Left,
        Right,
        Middle
    }

    /// <summary>
    /// What one remote key does: press a key (PressKey with Modifier), send a window message (Message
    /// with Wparam/Lparam, several separated by ';', to the window found by ClassName/WindowName),
    /// run a program (ProcessPath, ProcessArg), a system action, or a mouse click at ClickX/ClickY
    /// (negative counts from the window's right or bottom edge).
    /// </summary>
    public class KeyAction
    {
        public ActionType Action { get; set; }
        public bool Repeat { get; set; }
        public KeyModifier Modifier { get; set; }
        public Keys PressKey { get; set; }
        public string ClassName { get; set; }
        public string WindowName { get; set; }
        public string Message { get; set; }
        public string Wparam { get; set; }
        public string Lparam { get; set; }
        public string ProcessPath { get; set; }
        public string ProcessArg { get; set; }
        public SystemActions SystemAction { get; set; }
        public int ClickX { get; set; }
        public int ClickY { get; set; }
        public ClickType ClickType { get; set; }
    }
}
