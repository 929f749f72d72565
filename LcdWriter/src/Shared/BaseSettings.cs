using System;
using System.Runtime;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Net;
using System.Net.Sockets;
using LcdWriter.SDK;

namespace LcdWriter.Shared
{
	public class BaseSettings
	{ //Define the API functions we need
		#region API varaibles
		[Flags]
		public enum EXECUTION_STATE : uint
		{
			ES_AWAYMODE_REQUIRED = 0x00000040,
			ES_CONTINUOUS = 0x80000000,
			ES_DISPLAY_REQUIRED = 0x00000002,
			ES_SYSTEM_REQUIRED = 0x00000001,
		}

		public const int KEY_QUERY_VALUE = 0x0001;
        public const int KEY_NOTIFY = 0x0010;
        public const int STANDARD_RIGHTS_READ = 0x00020000;
        public const int STANDARD_RIGHTS_WRITE = 0x00020000;

        public const uint IDLE_PRIORITY_CLASS              = 0x00000040;
        public const uint PROCESS_MODE_BACKGROUND_BEGIN    = 0x00100000;

		/// <summary>
		/// The handle to the existing registry key.
		/// </summary>
		public static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
		/// <summary>
		/// The handle to the existing registry key.
		/// </summary>
		public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
		/// <summary>
		/// The handle to the existing registry key.
		/// </summary>
		public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
		/// <summary>
		/// The handle to the existing registry key.
		/// </summary>
		public static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
		/// <summary>
		/// The handle to the existing registry key.
		/// </summary>
		public static readonly IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
		/// <summary>
		/// The handle to the existing registry key.
		/// </summary>
		public static readonly IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
		/// <summary>
		/// The handle to the existing registry key.
		/// </summary>
		public static readonly IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));

		public static uint INFINITE = 0xFFFFFFFF;
		#endregion

		#region API Calls
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);
		[DllImport("kernel32.dll")]
		private static extern bool SetPriorityClass(IntPtr hProcess, uint dwPriorityClass);
		/// <summary>
		/// Open a registry key
		/// </summary>
		/// <param name="hKey">Handle to open key</param>
		/// <param name="subKey">Subkey to open</param>
		/// <param name="options">dword options</param>
		/// <param name="samDesired">ACL needed</param>
		/// <param name="phkResult">Resulting opened key</param>
		/// <returns></returns>
		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern int RegOpenKeyEx(
			IntPtr hKey,
			string subKey,
			uint options,
			int samDesired,
			out IntPtr phkResult);

		/// <summary>
		/// Close the key
		/// </summary>
		/// <param name="hKey">handle to close</param>
		/// <returns></returns>
		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern int RegCloseKey(
			IntPtr hKey);

		/// <summary>
		/// Creates or opens a waitable timer object.
		/// </summary>
		/// <param name="lpTimerAttributes">A pointer to a SECURITY_ATTRIBUTES structure that specifies the security descriptor for the new timer object. If lpTimerAttributes is NULL, the timer object gets a default security descriptor and the handle cannot be inherited.</param>
		/// <param name="bManualReset">If this parameter is TRUE, the timer is a manual-reset notification timer. Otherwise, the timer is a synchronization timer.</param>
		/// <param name="lpTimerName">The name of the timer. The name can have a "Global\" or "Local\" prefix to explicitly create the object in the global or session namespace.</param>
		/// <returns>If the function succeeds, the return value is a handle to the timer object. </returns>
		[DllImport("kernel32.dll")]  
		public static extern IntPtr CreateWaitableTimer(
			IntPtr lpTimerAttributes,
			bool bManualReset,
			string lpTimerName);

		/// <summary>
		/// Activates the specified waitable timer.
		/// </summary>
		/// <param name="hTimer">A handle to the timer object. The CreateWaitableTimer or OpenWaitableTimer function returns this handle.</param>
		/// <param name="pDueTime">The time after which the state of the timer is to be set to signaled, in 100 nanosecond intervals.</param>
		/// <param name="lPeriod">The period of the timer, in milliseconds. If lPeriod is zero, the timer is signaled once. If lPeriod is greater than zero, the timer is periodic.</param>
		/// <param name="pfnCompletionRoutine">A pointer to an optional completion routine. The caller's thread must be in an alertable state before the system calls the completion routine. </param>
		/// <param name="lpArgToCompletionRoutine">A pointer to a structure that is passed to the completion routine when the timer state is set to signaled.</param>
		/// <param name="fResume">TRUE to restore a system in suspended power conservation mode when the timer state is set to signaled; otherwise, FALSE. </param>
		/// <returns></returns>
		[DllImport("kernel32.dll")]
		public static extern bool SetWaitableTimer(IntPtr hTimer, [In] ref long pDueTime, int lPeriod, IntPtr pfnCompletionRoutine, IntPtr lpArgToCompletionRoutine, bool fResume);

		/// <summary>
		/// Waits until the specified object is in the signaled state or the time-out interval elapses.
		/// </summary>
		/// <param name="handle">A handle to the object.</param>
		/// <param name="milliseconds">The time-out interval, in milliseconds.</param>
		/// <returns></returns>
		[DllImport("kernel32", ExactSpelling = true, SetLastError = true)]
		public static extern Int32 WaitForSingleObject(
		  IntPtr handle,      // handle to object
		  Int32 milliseconds   // time-out interval
		 );

		[DllImport("kernel32.dll")]
		private static extern bool CloseHandle(IntPtr hObject);
        
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr LoadLibrary(string lpFileName);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern bool FreeLibrary(IntPtr hModule);

		[DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		public static extern UIntPtr GetProcAddress(IntPtr hModule, string procName);
        
		[DllImport("dwmapi.dll")]
        private static extern uint DwmEnableComposition(AeroMode uCompositionAction);

		public static uint EnableAero(AeroMode uCompositionAction)
		{
			Version vs = new Version(6, 0);
			if (Environment.OSVersion.Version >= vs)
			{
				return BaseSettings.DwmEnableComposition(uCompositionAction);
			}
			else
			{
				return 0;
			}
		}
		#endregion

		public BaseSettings(string ChildKey)
		{
			keyName = ChildKey;
			Load();
		}

		public BaseSettings()
		{
			Load();
		}

		#region Static Functions and properties
		[SaveInRegistry(true, Brightness.Fifty)]
		public LcdWriter.SDK.Brightness Brightness
		{
            get { return _brightness; }
            set { _brightness = value; }
		}

		/// <summary>
		/// Saves the ComPort Settings
		/// * Port
		/// * Speed
		/// * PPTAddress
		/// * LcdSmartieInit
		/// </summary>
		[SaveInRegistry(true, 38400)]
		public int PortSpeed
		{
            get { return _portSpeed; }
            set { _portSpeed = value; }
		}

		[SaveInRegistry(true, "COM3")]
		public string PortName
		{
            get { return _portName; }
            set { _portName = value; }
		}

		[SaveInRegistry(true, 888)] //  378 to match previous
		public int PPTAddress
		{
            get { return _pptAddress; }
            set { _pptAddress = value; }
		}

        [SaveInRegistry(true, "COM4,38400")]
        public string LcdSmartieInit
        {
            get { return _lcdSmartieInit; }
            set { _lcdSmartieInit = value; }
        }

		/// <summary>
		/// Saves the LCD Device Properties:
		/// * LCDRows
		/// * LCDColumns
		/// </summary>
		[SaveInRegistry(true, 2)]
		public int Rows
		{
            get { return _rows; }
            set { _rows = value; }
		}

		[SaveInRegistry(true, 20)]
		public int Columns
		{
            get { return _columns; }
            set { _columns = value; }
		}



		[SaveInRegistry(true, "")]
		public string LcdSmartieDll
		{
            get { return _lcdSmartieDll; }
            set { _lcdSmartieDll = value; }
		}

		[SaveInRegistry(true, 80)]
		public int LSBrightness
		{
            get { return _lsBrightness; }
            set { _lsBrightness = value; }
		}

		[SaveInRegistry(true, 250)]
		public int LSContrast
		{
            get { return _lsContrast; }
            set { _lsContrast = value; }
		}

		/// <summary>
		/// Save and interval flags
		/// * RemoteOnly
		/// * Repeat Interval
		/// * InstallDir
		/// </summary>
		[SaveInRegistry(true, false)]
		public bool RemoteOnly
		{
            get { return _remoteOnly; }
            set { _remoteOnly = value; }
		}

		[SaveInRegistry(true, 300)]
		public int RepeatInterval
		{
            get { return _repeatInterval; }
            set { _repeatInterval = value; }
		}

		[SaveInRegistry(true, "")]
		public string InstallDir {
            get
            {
                if (String.IsNullOrEmpty(_installDir))
                   _installDir = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                return _installDir;
            }
			set { _installDir = value; }
		}

		[SaveInRegistry(true, true)]
		public bool CleanupOnStandby
		{
            get { return _cleanupOnStandby; }
            set { _cleanupOnStandby = value; }
		}

		[SaveInRegistry(false, 2000)]
		public int ResetDisplayWait
		{
			get { return _resetDisplayWait; }
			set { _resetDisplayWait = value; }
		}

		[SaveInRegistry(false, FileLoggerLevel.Important)]
		public FileLoggerLevel LogLevel
		{
			get { return _logLevel; }
			set { _logLevel = value; }
		}

		[SaveInRegistry(false, 10)]
		public int LogAge
		{
			get;
			set;
		}

		/// <summary>
		/// Location of Log and settings
		/// </summary>
		public static string DataPath
		{
			get
			{
				string ret = String.Empty;
				if (Environment.OSVersion.Version.Major >= 6) //vista
				{
					ret = Path.Combine(Environment.GetEnvironmentVariable("PUBLIC"), "LcdWriter");
				}
				else
				{ //pre-vista role back to the install directory
					BaseSettings bs = new BaseSettings();
					ret = Path.Combine(bs.InstallDir, "LcdWriter");
				}
				CreateDirectory(ret);

				return ret;
			}

		}

		/// <summary>
		/// Create a secure public directory
		/// </summary>
		/// <param name="DirectoryPath"></param>
		public static void CreateDirectory(string DirectoryPath)
		{
			if (!Directory.Exists(DirectoryPath))
			{
				//Set Directory permissions
				InheritanceFlags iflags = InheritanceFlags.ContainerInherit | 
					InheritanceFlags.ObjectInherit;
				DirectorySecurity ds = new DirectorySecurity();
				SecurityIdentifier s = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
				// Everyone may read and add files; only the owner of a file may change or delete it.
				ds.AddAccessRule(new FileSystemAccessRule(s, FileSystemRights.ReadAndExecute | FileSystemRights.CreateFiles | FileSystemRights.AppendData, InheritanceFlags.None,  PropagationFlags.None, AccessControlType.Allow));
				ds.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null), 
					FileSystemRights.FullControl, iflags, PropagationFlags.InheritOnly, AccessControlType.Allow));
				Directory.CreateDirectory(DirectoryPath, ds);
			}
		}

		public static void SetBackgroundPriority()
		{
			if (Environment.OSVersion.Version.Major >= 6)
			{
				using (Process p = Process.GetCurrentProcess())
				{
					SetPriorityClass(p.Handle, PROCESS_MODE_BACKGROUND_BEGIN);
				}
			}
		}

        public static void SetIdlePriority(IntPtr hProcess)
        {
            SetPriorityClass(hProcess, IDLE_PRIORITY_CLASS);
        }

        public static EXECUTION_STATE ResetDisplayTimer()
        {
            return SetThreadExecutionState(EXECUTION_STATE.ES_DISPLAY_REQUIRED);
        }

        public static EXECUTION_STATE ResetStandbyTimer()
        {
            return SetThreadExecutionState(EXECUTION_STATE.ES_SYSTEM_REQUIRED);
        }

        public static EXECUTION_STATE SetSystemRequred()
        {
            return SetThreadExecutionState(EXECUTION_STATE.ES_SYSTEM_REQUIRED |
                                            EXECUTION_STATE.ES_DISPLAY_REQUIRED |
                                            EXECUTION_STATE.ES_CONTINUOUS);
        }

		public static EXECUTION_STATE SetAwayModeRequred()
		{
			return SetThreadExecutionState(EXECUTION_STATE.ES_AWAYMODE_REQUIRED |
											EXECUTION_STATE.ES_CONTINUOUS);
		}

		public static EXECUTION_STATE ClearSystemRequred()
		{
			return SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS);
		}

		/// <summary>
		/// Pauses the execution of the thread to allow the
		/// computer to go into standby mode
		/// </summary>
		/// <param name="sec">length of time to wait for wakeup in seconds</param>
		public static void CreateWakeUpEvent(int sec)
		{
			long waitTime = sec * -10000000L;
			IntPtr hTimer = CreateWaitableTimer(IntPtr.Zero, true, "Wait For a While");
			bool bSucceed = SetWaitableTimer(hTimer, ref waitTime, 0, IntPtr.Zero, IntPtr.Zero, true);
			if (!bSucceed)
				System.Threading.Thread.Sleep(sec * 1000);
			else
				WaitForSingleObject(hTimer, (Int32)INFINITE);
			CloseHandle(hTimer);
		}
		#endregion

		#region Static Wake On Lan
		public static void WakeUp(string macString)
		{
			try
			{
				String newmacString = macString.Trim();
				String[] sMac = newmacString.Split('-', ':');
				byte[] mac = new byte[sMac.Length];
                for (int j = 0; j < sMac.Length; j++)
                    mac[j] = Convert.ToByte(sMac[j], 16);

				UdpClient client = new UdpClient();
				client.Connect(IPAddress.Broadcast, 40000);
                byte[] packet = new byte[17 * 6];
                   
                //Write magic number.
                for (int j = 0; j < 6; j++)
					packet[j] = 0xff;
				
                //Write mac address.
                for (int j = 1; j <= 16; j++)
                    for (int k = 0; k < 6; k++)
                        packet[j * 6 + k] = mac[k];
                client.Send(packet, packet.Length);  
                client.Close();
			}
			catch
			{
				//igore all.  we dont want a screw up of teh repick to break the application
			}
		}
		#endregion

		#region Log/File Helpers
		/// <summary>
		/// Writes to the event Log LcdWriter source.  If the event log
		/// cannot be written, the error is written to a file.
		/// </summary>
		/// <param name="Message">Message to write</param>
		/// <param name="EventType">EventLog Entry Type</param>
		public static void WriteLog(string Message, EventLogEntryType EventType)
		{
			try
			{
				EventLog.WriteEntry("LcdWriter", Message, EventType);
			}
			catch (Exception ex)
			{ //backup write the error to a file
				StreamWriter sw = null;
				try
				{
					sw = new StreamWriter(Path.Combine(DataPath, "LcdWriter.txt"), true);
					sw.WriteLine(ex.ToString());
				}
				catch { }//dont ever want event logging to crash teh app.
				finally
				{
					if (sw != null)
					{
						sw.Flush();
						sw.Close();
					}
				}
			}
		}

		public static void WriteLog(string Message)
		{
			WriteLog(Message, EventLogEntryType.Information);
		}

		public static void WriteError(string Message)
		{
			WriteLog(Message, EventLogEntryType.Error);
		}
		#endregion

		#region Static Serialization Functions
		public static string GetStringFromStream(MemoryStream memoryStreamObject)
		{
			memoryStreamObject.Position = 0;
			byte[] bArr = memoryStreamObject.ToArray();
			Encoding enc = Encoding.UTF8;
			return enc.GetString(bArr);
		}

		/// <summary>
		/// Method to Deserialize an object from an Xml file
		/// written with Method SerializeXml
		/// </summary>
		/// <param name="FilePath">Full Path File Name</param>
		/// <param name="objType">Type of objects in array</param>
		/// <returns>Deserialized Object</returns>
		public static object DeserializeXml(string FilePath, Type objType)
		{
			if (File.Exists(FilePath))
			{
				FileStream fs = null;
				try
				{
					fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
					XmlSerializer xmlSer = new XmlSerializer(objType);
					XmlReaderSettings readerSettings = new XmlReaderSettings();
					readerSettings.DtdProcessing = DtdProcessing.Prohibit;
					readerSettings.XmlResolver = null;
					using (XmlReader reader = XmlReader.Create(fs, readerSettings))
						return xmlSer.Deserialize(reader);
				}
				catch (Exception ex)
				{
					throw new Exception("Error loading file.", ex);
				}
				finally
				{
					if (fs != null)
						fs.Close();
				}
			}
			else
			{
				return null;
			}
		}

		public static object Deserialize(string FilePath)
		{
			if (File.Exists(FilePath))
			{
				FileStream fs = null;
				try
				{
					fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
					BinaryFormatter bf = new BinaryFormatter();
					return bf.Deserialize(fs);
				}
				catch (Exception ex)
				{
					throw new Exception("Error loading file.", ex);
				}
				finally
				{
					if (fs != null)
						fs.Close();
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Method to Serialize an object in to an Xml file
		/// </summary>
		/// <param name="FilePath">Full Path File Name</param>
		public static void SerializeXml(string FilePath, object objToSerialize)
		{
			SerializeXml(FilePath, objToSerialize, true);
		}

		public static void SerializeXml(string FilePath, object objToSerialize, bool CheckAccess)
		{
			FileStream fs = null;
			try
			{
				if (CheckAccess)
					CheckWriteAccess(FilePath);

				fs = new FileStream(FilePath,
					FileMode.Create, FileAccess.Write);

				XmlSerializer xmlSer = new XmlSerializer(objToSerialize.GetType());
				xmlSer.Serialize(fs, objToSerialize);
			}
			catch (SecurityException sec)
			{
				throw new SecurityException("Write Access Denied", sec);
			}
			catch (Exception ex)
			{
				throw new Exception("Error in Serialize.", ex);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
		}

		public static void Serialize(string FilePath, object objToSerialize)
		{
			FileStream fs = null;
			try
			{
				CheckWriteAccess(FilePath);
				fs = new FileStream(FilePath,
					FileMode.Create, FileAccess.Write);

				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(fs, objToSerialize);
			}
			catch (SecurityException sec)
			{
				throw new SecurityException("Write Access Denied", sec);
			}
			catch (Exception ex)
			{
				throw new Exception("Error in Serialize.", ex);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
		}

		public static void CheckWriteAccess(string FilePath)
		{
			if (!File.Exists(FilePath))
				FilePath = Path.GetDirectoryName(FilePath);

			FileIOPermission perm = new FileIOPermission(FileIOPermissionAccess.Write, FilePath);
			perm.Demand();
		}
		#endregion

		#region Properties - Contains savable settings
        protected string keyName = string.Empty;
		private string _installDir;
        private string _lcdSmartieInit = "";
        private string _lcdSmartieDll = "";
        private int _repeatInterval = 500;
        private int _resetDisplayWait = 2000;
        private int _pptAddress;
        private int _portSpeed;
        private string _portName;
        private LcdWriter.SDK.Brightness _brightness;
        private int _rows;
        private int _columns;
        private int _lsBrightness;
        private int _lsContrast;
        private bool _remoteOnly = false;
        private bool _cleanupOnStandby;
        private FileLoggerLevel _logLevel;
		#endregion

		/// <summary>
		/// Method to load all the settings marked with the save attribute
		/// </summary>
		public void Load()
		{
			Type t = GetType();
			RegistryKey rk = null, rkParent = null;
			try
			{
				//We need the parent key early to pick up per machine settings during after the inital search.
				rk = GetKey(false, true);
                rkParent = GetKey(false, false);
				foreach (PropertyInfo pi in t.GetProperties())
				{
					//loop through properties looking for attribute decelerations
					SaveInRegistry[] attributes = (SaveInRegistry[])pi.GetCustomAttributes(typeof(SaveInRegistry), true);
					if (attributes.Length > 0)
					{
						SaveInRegistry sir = attributes[0];
						object value = null;
						if (pi.DeclaringType == this.GetType())
						{
                            if (rkParent != null)
                            {
                                value = rkParent.GetValue(pi.Name, sir.DefaultValue);
                            }
                            else
                            {
                                value = sir.DefaultValue;
                            }
						}
						else
						{
							if (rk != null)
							{ //If the key exsist then perform the load from registry
							  //This sets all public properties
								value = rk.GetValue(pi.Name, sir.DefaultValue);
							}
							else
							{ //use the default value
								value = sir.DefaultValue;
							}
						}

						//convert the type to the appropriate value
						if (pi.PropertyType.BaseType == typeof(System.Enum))
						{
							value = Enum.Parse(pi.PropertyType, value.ToString(), true);
						}
                        else if (pi.PropertyType.BaseType == typeof(System.Array))
                        {
                            //check to see if registered as a REG_SZ  string[]
                            if (value.GetType() == typeof(string))
                            {
                                string[] temp = new string[1];
                                temp[0] = value.ToString();
                                value = temp;
                            }
                            else if (value.GetType() == typeof(byte)) //byte[]
                            {
                                byte[] temp = new byte[1];
                                temp[0] = Convert.ToByte(value);
                                value = temp;
                            }
                        }
						else
						{
							value = Convert.ChangeType(value, pi.PropertyType);
						}

						pi.SetValue(this, value, null);
					}
				}
			}
			finally
			{
                if (rkParent != null)
                    rkParent.Close();
				if (rk != null)
					rk.Close();
			}
		}

		/// <summary>
		/// Method to save all the settings marked with the save attribute
		/// </summary>
		public void Save()
		{
			Type t = GetType();
			RegistryKey rk = null;

			//We always write to the lower key only.
			try
			{
				rk = GetKey(true, false);
			    
			    foreach (PropertyInfo pi in t.GetProperties())
                {
                    if ((pi.DeclaringType == t))
                    {
				        //loop through properties looking for attribute decelerations
				        SaveInRegistry[] attributes = (SaveInRegistry[])pi.GetCustomAttributes(typeof(SaveInRegistry), true);

				        if (attributes.Length > 0)
				        {
					        object value = pi.GetValue(this, null);
					        SaveInRegistry sir = attributes[0];

					        //if the value is the default attempt to remove the value
					        bool defaultValue = true;
                            if (value.GetType().BaseType == typeof(System.Array))
					        {
						        Array a2 = (Array)value;
                                Array a = (Array)sir.DefaultValue;
						        if (a == null || a2.Length != a.Length)
							        defaultValue = false;
						        else
						        {
                                    for (int i = 0; i < a2.Length; i++)
							        {
								        if (a2.GetValue(i).ToString() != a.GetValue(i).ToString())
									        defaultValue = false;
							        }
						        }
					        }
					        else
						        defaultValue = Equals(sir.DefaultValue, value);

					        //Important save in the subkey or base key
					        if (!defaultValue || sir.AlwaysSave)
					        {
                                //registry stores bool as int
						        if (pi.PropertyType == typeof(bool))
						        {
                                    rk.SetValue(pi.Name, Convert.ToInt32(value));                                    
						        }
						        else
						        {
                                    rk.SetValue(pi.Name, value);                                    
						        }
					        }
					        else if (rk.GetValue(pi.Name) != null)
					        {
						        rk.DeleteValue(pi.Name);
					        }
				        }    
                    }
                }
			}
			finally
			{
				if (rk != null)
					rk.Close();
			}
		}

		protected static string REG_KEY = @"SOFTWARE\zaltaNia\LcdWriter";

		private RegistryKey GetKey(bool ForWriting, bool GetParent)
		{
			string Key = string.Empty;
            if (GetParent || keyName == string.Empty)
				Key = REG_KEY;
			else
				Key = String.Format(@"{0}\{1}", REG_KEY, keyName);
            RegistryKey ret = Registry.LocalMachine.OpenSubKey(Key, ForWriting);
			if (ret == null)
			{
				if (ForWriting)
				{
					ret = Registry.LocalMachine.CreateSubKey(Key);
				}
			}
			return ret;
		}

		public override string ToString()
		{
			Type t = GetType();
			StringBuilder value = new StringBuilder();
			foreach (PropertyInfo pi in t.GetProperties())
			{
				if (pi.DeclaringType == t)
				{
					//loop through properties looking for attribute decelerations
					object o = pi.GetValue(this, null);
					value.AppendFormat("{0} = {1}{2}", pi.Name, o, Environment.NewLine);
				}
			}
			return value.ToString();
		}
	}

    public class SageWriterSettings : BaseSettings
    {
        private bool _awayModeWhenRecording = true;
        private bool _pollClient = true;

        public SageWriterSettings()
            : base("SageWriterSettings")
        { }


        [SaveInRegistry(true, 900)]
        public int PollInterval
        {
            get { return _pollInterval; }
            set { _pollInterval = value; }
        }

        [SaveInRegistry(true, "127.0.0.1")]
        public string ipAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        [SaveInRegistry(true, "20000")]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        [SaveInRegistry(true, "sagetv.exe")]
        public string WatchedExe
        {
            get { return _watchedExe; }
            set { _watchedExe = value; }
        }

        [SaveInRegistry(true, "100")]
        public int timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        [SaveInRegistry(true, "http://localhost:8080")]
        public string Webserver
        {
            get { return _webServer; }
            set { _webServer = value; }
        }

        [SaveInRegistry(true, "sage")]
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        [SaveInRegistry(true, "frey")]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        [SaveInRegistry(true, "60000")]
        public int WebserverPollInterval
        {
            get { return _webserverPollInterval; }
            set { _webserverPollInterval = value; }
        }

        [SaveInRegistry(true, false)]
        public bool KeepDisplayActive
        {
            get { return _keepDisplayActive; }
            set { _keepDisplayActive = value; }
        }

        [SaveInRegistry(true, false)]
        public bool MonitorSageService
        {
            get { return _monitorSageService; }
            set { _monitorSageService = value; }
        }

        [SaveInRegistry(true, "20")]
        public int AllowedTimeout
        {
            get { return _allowedTimeout; }
            set { _allowedTimeout = value; }
        }

        [SaveInRegistry(true, "SageTV")]
        public string SageServiceName
        {
            get { return _sageServiceName; }
            set { _sageServiceName = value; }
        }

        [SaveInRegistry(true, true)]
        public bool PublishStatus
        {
            get { return _publishStatus; }
            set { _publishStatus = value; }
        }

        [SaveInRegistry(true, true)]
        public bool AwayModeWhenRecording
        {
            get { return _awayModeWhenRecording; }
            set { _awayModeWhenRecording = value; }
        }

        [SaveInRegistry(true, false)]
        public bool DisableAreo
        {
            get { return _disableAreo; }
            set { _disableAreo = value; }
        }

        [SaveInRegistry(true, true)]
        public bool HostWriterInForm
        {
            get { return _hostWriterInForm; }
            set { _hostWriterInForm = value; }
        }
        [SaveInRegistry(true, false)]
        public bool UseSage
        {
            get { return _useSage; }
            set { _useSage = value; }
        }

        [SaveInRegistry(true, true)]
        public bool PollClient
        {
            get { return _pollClient; }
            set { _pollClient = value; }
        }

        [SaveInRegistry(true, 3000)]
        public int TripleTapDelay
        {
            get;
            set;
        }

        private int _pollInterval;
        private string _ipAddress;
        private int _port;
        private string _watchedExe;
        private int _timeout;
        private string _webServer;
        private string _username;
        private string _password;
        private int _webserverPollInterval;
        private bool _keepDisplayActive;
        private bool _monitorSageService;
        private int _allowedTimeout;
        private string _sageServiceName;
        private bool _publishStatus;
        private bool _disableAreo = false;
        private bool _hostWriterInForm;
		private bool _useSage = false;
    }
}
