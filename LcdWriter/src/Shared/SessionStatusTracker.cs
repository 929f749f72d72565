/*
 * Holds the last-known status of one playback session: media, subtitle, artist and channel names,
 * position, duration and transport state. Id and state are fixed by the constructor and read-only;
 * every other field can be set freely and starts empty, Unknown or DateTime.MinValue.
 */
using System;
using LcdWriter.SDK;

namespace LcdWriter.Shared
{
	public class SessionStatusTracker
	{
		private int _id;
		private SessionState _state = SessionState.None;
		private string _mediaName = string.Empty;
		private string _subtitleName = string.Empty;
		private string _artistName = string.Empty;
		private string _channelName = string.Empty;
		private DateTime _mediaTime;
		private DateTime _mediaDuration;
		private Transport _currentTransport = Transport.Unknown;

		#region Properties

		public string Id 
		{
			get
			{
				// The int id is exposed as text; for example, 7 becomes "7".
				return _id.ToString();
			}
		}


		public SessionState State 
		{
			get
			{
				return _state;
			}
		}

		public string MediaName
		{
			get
			{
				return _mediaName;
			}
			set 
			{
				_mediaName = value;
			}
			
		}

		public string SubtitleName
		{
			get
			{
				return _subtitleName;
			}
			set
			{
				_subtitleName = value;
			}
		}

		public string ArtistName
		{
			get
			{
				return _artistName;
			}
			set
			{
				_artistName = value;
			}
		}
			
		public string ChannelName 
		{
			get
			{
				return _channelName;
			}
			set
			{
				_channelName = value;
			}
		}

		/// <summary>
		/// Position and length are held as DateTime rather than TimeSpan; an unset value reads as
		/// DateTime.MinValue.
		/// </summary>
		public DateTime MediaTime
		{
			get
			{
				return _mediaTime;
			}
			set
			{
				_mediaTime = value;
			}
		}

		public DateTime MediaDuration
		{
			get
			{
				return _mediaDuration;
			}
			set
			{
				_mediaDuration = value;
			}
		}
		
		public Transport CurrentTransport 
		{
			get
			{
				return _currentTransport;
			}
			set 
			{
				_currentTransport = value;
			}
		}

		#endregion

		public SessionStatusTracker(int id, SessionState state)
		{
			_id = id;
			_state = state;
		}
	}
}
