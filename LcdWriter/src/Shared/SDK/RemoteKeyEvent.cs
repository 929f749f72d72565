/*
 * Event data carrying one remote key and whether it is a repeat; both are set only by the
 * constructors, and the one-argument constructor treats the press as not a repeat.
 */
using System;
using System.Net.Cache;
using System.Net.Security;
using System.Xml.Serialization;
using LcdWriter.SDK;


namespace LcdWriter.Shared.SDK
{
	#region Events
	public class RemoteKeyEvent : EventArgs
	{
		private RemoteKeys _key;
		public RemoteKeys Key {
			get { return _key; }
		}

		private bool _isRepeat;
		public bool IsRepeat
		{
			get { return _isRepeat; }
		}

		public RemoteKeyEvent(RemoteKeys key)
			: this(key, false)
		{
		}

		public RemoteKeyEvent(RemoteKeys key, bool isRepeat)
		{
			_key = key;
			_isRepeat = isRepeat;
		}
	}
	#endregion

}
