/*
 * COM sink that the host uses to report media status: Initialize connects to the LcdWriter
 * service, and CreateSession builds one MceSession per host session. Its static fields hold what
 * every session shares: the client, active sessions by id, the global id and the last closed PVR
 * session.
 */
using System;
using LcdWriter.SDK;
using Microsoft.Win32;
using System.Collections;
using LcdWriter.Shared;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace LcdWriter
{
	[Guid("EEE07744-E546-4536-BFFF-F012CDE78E34")]
	public class SessionAggregator : IMediaStatusSink
	{
		/// <summary>
		/// Session ids are this counter's decimal text; Sessions is static, so ids are unique only
		/// within one instance, and Hashtable.Add throws on an id already present.
		/// </summary>
		int count = 0;

        public static LcdWriterClient Client;
		public static Hashtable Sessions = new Hashtable();
		public static string GlobalSessionId = String.Empty;
		public static ArrayList AlternateStateProviders = new ArrayList();
		/// <summary>
		/// Keyed by SessionState; Session.Close stores a closing PVR session here and MceSession
		/// reads it back.
		/// </summary>
		public static Hashtable RemovedSessions = new Hashtable();

		/// <summary>
		/// Adds the category key under this class's CLSID; CreateSubKey also opens an existing key,
		/// so registering twice does not fail.
		/// </summary>
		[ComRegisterFunction]
		public static void RegistrationMethod(Type type)
		{
			if (type == typeof(SessionAggregator))
			{
				// Register component category
				RegistryKey drivers = Registry.ClassesRoot.CreateSubKey(
					"CLSID\\{EEE07744-E546-4536-BFFF-F012CDE78E34}" +
					"\\Implemented Categories\\{FCB0C2A3-9747-4c95-9d02-820AFEDEF13F}");
				drivers.Close();
			}
		}


		/// <summary>
		/// DeleteSubKey throws if the key is absent.
		/// </summary>
		[ComUnregisterFunction]
		public static void UnRegistrationMethod(Type type)
		{
			if (type == typeof(SessionAggregator))
			{
				// Unregister component category
				Registry.ClassesRoot.DeleteSubKey(
					"CLSID\\{EEE07744-E546-4536-BFFF-F012CDE78E34}" +
					"\\Implemented Categories\\{FCB0C2A3-9747-4c95-9d02-820AFEDEF13F}");
			}
		}

		public SessionAggregator()
		{
			FileLogger.Log(FileLoggerLevel.Verbose, "New SessionAggregator");
		}

		#region IMediaStatusSink Members

		public IMediaStatusSession CreateSession()
		{
			FileLogger.Log(FileLoggerLevel.Verbose, "CreateSession");
			// add to list of active sessions
			Session p = new MceSession(count.ToString());
			Sessions.Add(p.id, p);
			count++;

			return p;
		}

		public void Initialize()
		{
			FileLogger.Log(FileLoggerLevel.Verbose, "Initialize");
			LoadFrontPanel();
		}

		#endregion

		/// <summary>
		/// Creates the client once, only in the console session; a failure goes to the Event Log
		/// and leaves Client null, so sessions skip all front-panel calls.
		/// </summary>
		private void LoadFrontPanel()
		{
			// Start remoting
			FileLogger.Log(FileLoggerLevel.Verbose, "LoadFrontPanel");

			// make sure we are on the local machine
			if (Utility.GetRunningLocally() == true && Client == null)
			{
				FileLogger.Log(FileLoggerLevel.Verbose, "Load LcdWriterClient");
				try
				{
					Client = new LcdWriterClient();
					FileLogger.Log(FileLoggerLevel.Verbose, "Load Client");
					if (Client != null)
						FileLogger.Log(FileLoggerLevel.Verbose, "Got Client");
					else
						FileLogger.Log(FileLoggerLevel.Verbose, "Client is NULL");
				}
				catch (System.Runtime.Remoting.RemotingException e)
				{
					EventLog.WriteEntry("LcdWriter", String.Format("Couldn't connect to LcdWriterService: {0}", e.ToString()),
						EventLogEntryType.Error);
				}
				catch (Exception ex)
				{
					EventLog.WriteEntry("LcdWriter", ex.ToString(), EventLogEntryType.Error);
				}
			}
		}
	}
}
