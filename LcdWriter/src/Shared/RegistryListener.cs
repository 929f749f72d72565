using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace LcdWriter.Shared
{
    public class RegistryListener : IDisposable
    {
        // dll to import
        [DllImport("advapi32.dll")]

        // p/invoke signature for RegNotifyChangeKeyValue
        static extern Int64 RegNotifyChangeKeyValue(
            IntPtr key,
            bool watchSubTree,
            int notifyFilter,
            IntPtr regEvent,
            bool async);

        IntPtr keyHandle;
        RegistryKey KeyToMonitor;

        // registry user call back delegate
        public delegate void RegistryChange(string regValue);
        public event RegistryChange RegChange;

        public delegate void RegistryError(Exception ex);
        public event RegistryError RegErr;

        private bool includeSubKeys = true;

        // Constants for RegNotifyChangeKeyValue
        // C++: #define ERROR_KEY_DELETED                             1018L(winerror)
        const int ERROR_KEY_DELETED = 1018;

        // C++: #define REG_NOTIFY_CHANGE_NAME (0x00000001L)
        // C++: #define REG_NOTIFY_CHANGE_ATTRIBUTES (0x00000002L)
        // C++: #define REG_NOTIFY_CHANGE_LAST_SET (0x00000004L)
        // C++: #define REG_NOTIFY_CHANGE_SECURITY (0x00000008L)      
        [Flags]
        public enum NotifyFilterFlags : int
        {
            REG_NOTIFY_CHANGE_NAME = 0x00000001,
            REG_NOTIFY_CHANGE_ATTRIBUTES = 0x00000002,
            REG_NOTIFY_CHANGE_LAST_SET = 0x00000004,
            REG_NOTIFY_CHANGE_SECURITY = 0x00000008,
        }

        System.Text.StringBuilder sbTrace = new System.Text.StringBuilder();

        public RegistryListener(RegistryKey key, string subKey)
        {
            KeyToMonitor = key.OpenSubKey(subKey, false);

        }
        public RegistryListener(RegistryKey key, string subKey, bool IncludeSubKeys)
            : this(key, subKey)
        {
            this.includeSubKeys = IncludeSubKeys;
            AddToTrace("RegistryKey: {0} subKey: {1} IncludeSubKeys: {2}", key, subKey, this.includeSubKeys);
        }

        private void AddToTrace(string FormatText, params object[] args)
        {
            sbTrace.AppendFormat(FormatText, args);
            sbTrace.Append(Environment.NewLine);
        }

        // method to start watching the key
        public void start()
        {
            try
            {
                if (RegChange != null)
                {
                    AddToTrace("RegChange: {0}", RegChange);

                    //Get the type of the current Key Being watched
                    Type KeyType = KeyToMonitor.GetType();
                    AddToTrace("Type: {0}", KeyType.ToString());

                    //Get the field information "Handle" of the current Key for unmanage
                    System.Reflection.FieldInfo fi = KeyType.GetField("hkey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    AddToTrace("FieldInfo: {0}", fi.ToString());
                    keyHandle = ((SafeHandle)fi.GetValue(KeyToMonitor)).DangerousGetHandle();
                    AddToTrace("keyHandle: {0}", keyHandle);

                    //Create a wait handle, to a non signed state
                    System.Threading.WaitHandle eventHandle = new System.Threading.AutoResetEvent(false);

                    AddToTrace("WaitHandle: {0}", eventHandle.ToString());

                    //This function only detects changes in the Value of the current Key, and needs a handle instead of the safe wait handle.
                    Int64 RetVal = RegNotifyChangeKeyValue(
                        keyHandle,
                        includeSubKeys,
                        (int)NotifyFilterFlags.REG_NOTIFY_CHANGE_LAST_SET,
                        eventHandle.Handle,
                        true);
                    AddToTrace("RetVal: {0}", RetVal);

                    // once only: ValueChange calls start again, which registers the next wait
                    ThreadPool.RegisterWaitForSingleObject(eventHandle, new WaitOrTimerCallback(ValueChange), KeyToMonitor, -1, true);
                    AddToTrace("End {0}", "Start");
                }
            }
            catch (Exception ex)
            {
                Exception e = new Exception(sbTrace.ToString(), ex);
                System.Diagnostics.EventLog.WriteEntry("LcdWriter", e.ToString(), System.Diagnostics.EventLogEntryType.Error);
                System.Diagnostics.EventLog.WriteEntry("LcdWriter", "LcdWriter will not be able to detect registery changes, ehmsas.exe will need to be restarted to see changes.", System.Diagnostics.EventLogEntryType.Warning);
            }
        }
        public void stop()
        {
            if (KeyToMonitor != null)
                KeyToMonitor.Close();
        }

        //This event is on a secondary thread by design, (not the main thread), and therefore cannot make UI thread changes.
        //Need to "this.Invoke((MethodInvoker)delegate" if UI thread changes are needed.
        private void ValueChange(object state, bool timedOut)
        {
            try
            {
                if (RegChange != null)
                    RegChange(state.ToString());

                this.start();
            }
            catch (Exception ex)
            {
                if (RegErr != null)
                    RegErr(ex);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            stop();
            keyHandle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
