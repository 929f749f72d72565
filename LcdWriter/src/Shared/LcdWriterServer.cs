/*
 * Hosts a .NET Remoting IPC server that publishes one shared SessionTracker object under the URI
 * "SessionTracker" on the pipe "LcdWriterServer". The constructor opens and registers the channel,
 * so creating an instance starts listening, and Dispose stops it. Log messages go to the Windows
 * event log under the source "LcdWriterService". If that write throws, they go to a text file in
 * the local application data folder.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Security.Principal;
using System.Security.Permissions;
using System.Collections;
using System.IO;

namespace LcdWriter.Shared
{
	public class LcdWriterServer : IDisposable
	{
		IpcServerChannel serverChannel = null;
		private bool disposed = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="LcdWriterServer"/> class.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand)]
		public LcdWriterServer()
		{
			System.Collections.IDictionary channelProperties = new Hashtable();
			channelProperties["portName"] = "LcdWriterServer";
			// The well-known World SID is translated to its localized account name, such as
			// "Everyone", so any account on the machine may connect to the pipe.
			channelProperties["authorizedGroup"] = GetNTAccountName(WellKnownSidType.WorldSid);
			channelProperties["impersonationLevel"] = "None";

			BinaryServerFormatterSinkProvider binFormatter = new BinaryServerFormatterSinkProvider();
			// Low limits the binary formatter to the types remoting permits at its low
			// deserialization level.
			binFormatter.TypeFilterLevel = TypeFilterLevel.Low;

			serverChannel = new IpcServerChannel(channelProperties, binFormatter);
			ChannelServices.RegisterChannel(serverChannel, false);
			// In Singleton mode every client call is served by one SessionTracker instance for the
			// life of the channel.
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(SessionTracker), "SessionTracker", WellKnownObjectMode.Singleton);
			WriteLog(string.Format("Server Listening on {0}", serverChannel.GetChannelUri()));
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					try
					{
						if (serverChannel != null)
						{
							// Errors while stopping the channel are swallowed, so Dispose does not
							// throw from here.
							serverChannel.StopListening(null);
						}
					}
					catch
					{
					}
				}
			}
			disposed = true;
		}

		/// <summary>
		/// Retrive the name of a well known Sid
		/// </summary>
		public static string GetNTAccountName(WellKnownSidType knownSid)
		{
			SecurityIdentifier sid = new SecurityIdentifier(knownSid, null);
			NTAccount account = (NTAccount)sid.Translate(typeof(NTAccount));
			return account.Value;
		}

		internal static void WriteLog(string Message, System.Diagnostics.EventLogEntryType EventType)
		{
			try
			{
				System.Diagnostics.EventLog.WriteEntry("LcdWriterService", Message, EventType);
			}
			catch (Exception ex)
			{
				//fallback in the event that the writing to the eventlog fails
				StreamWriter sw = null;
				try
				{
					string outfile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

					// The true argument opens the file for appending, so entries from earlier
					// failures are kept.
					sw = new StreamWriter(Path.Combine(outfile, "LcdWriterServer.txt"), true);
					sw.WriteLine(Message);
					sw.WriteLine(ex.ToString());
				}
				catch { }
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

		internal static void WriteLog(string Message)
		{
			WriteLog(Message, System.Diagnostics.EventLogEntryType.Information);
		}
		internal static void WriteError(string Message)
		{
			WriteLog(Message, System.Diagnostics.EventLogEntryType.Error);
		}
		internal static void WriteError(Exception ex)
		{
			WriteError(ex.ToString());
		}
	}
}
