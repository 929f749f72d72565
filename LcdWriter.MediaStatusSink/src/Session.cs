using System;
using System.Collections.Generic;
using LcdWriter.SDK;
using LcdWriter.Shared;
using System.Runtime.InteropServices;

namespace LcdWriter
{
	[Guid("49F1C1F9-4084-46d6-81A6-EC79064ACF14")]
	public abstract class Session : IMediaStatusSession
	{
		internal string id;

		protected SessionState currentSession;
		protected GlobalSessionState currentGlobalSession = GlobalSessionState.Unknown;

		public bool IsGlobalSession
		{
			get
			{
				return currentGlobalSession != GlobalSessionState.Unknown;
			}
		}

		#region Constructor
		public Session(string id)            
		{
            this.id = id;
		}
		#endregion

		#region IMediaStatusSession Members

		internal abstract void SetMediaState();

		public virtual void Close()
		{
			// keep a recorded TV session so a later session can reuse its details
			if (currentSession == SessionState.PVR)
				SessionAggregator.RemovedSessions[currentSession] = this;

			SessionAggregator.Sessions.Remove(id);
			// no client while the host runs remotely or the service could not be reached
			if (SessionAggregator.Client != null && SessionAggregator.Client.FPWriter != null)
				SessionAggregator.Client.FPWriter.CloseSession(id);
		}

		public abstract void MediaStatusChange(MEDIASTATUSPROPERTYTAG[] tags, object[] properties);
		#endregion
	}
}
