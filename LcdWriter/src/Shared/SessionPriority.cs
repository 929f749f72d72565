/*
 * Pairs a session definition with an id and the two display lines that session last asked to show,
 * plus its transport state and the local time they were set. Instances sort by the definition's
 * Priority, so a sorted collection puts the lowest Priority value first; for example, priorities 3
 * and 1 sort as 1, 3.
 */
using System;

namespace LcdWriter.Shared
{
	public class SessionPriority:IComparable
	{
		private SessionDefinition session;
		private LcdWriter.SDK.Transport currentState = LcdWriter.SDK.Transport.Unknown;
		private string id;
		private string lineOne = string.Empty;
		private string lineTwo = string.Empty;
		private DateTime setTime;

		public LcdWriter.SDK.Transport CurrentState
		{
			get
			{
				return currentState;
			}
		}

		public string Name
		{
			get
			{
				if (session != null)
				{
					return session.SessionName;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public string LineOne
		{
			get
			{
				return lineOne;
			}
		}

		public string LineTwo
		{
			get
			{
				return lineTwo;
			}
		}

		public DateTime SetTime
		{
			get
			{
				return setTime;
			}
		}

		public string Id
		{
			get
			{
				return id;
			}
		}

		public SessionDefinition SessionType
		{
			get
			{
				return session;
			}
			set
			{
				session = value;
			}
		}

		public SessionPriority(SessionDefinition session, string id)
		{
			this.session = session;
			this.id = id;
		}

		public void SetState(string lineOne, string lineTwo)
		{
			this.lineOne = lineOne;
			this.lineTwo = lineTwo;
			// Every update is stamped with local time, including calls that come through the
			// three-argument overload.
			setTime = DateTime.Now;
		}

		/// <summary>
		/// Works like the two-argument form but also replaces the transport state, which the other
		/// overload leaves untouched.
		/// </summary>
		public void SetState(string lineOne, string lineTwo, LcdWriter.SDK.Transport currentState)
		{
			this.currentState=currentState;
			SetState(lineOne, lineTwo);
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			if(obj is SessionPriority)
			{
				SessionPriority otherPriority = (SessionPriority)obj;
				// If either side has no definition, the two compare as equal, so where such
				// entries land after a sort is not fixed.
				if(otherPriority!= null && otherPriority.SessionType != null && session != null)
				{
					return session.Priority.CompareTo(otherPriority.SessionType.Priority);
				}
				else
				{
					return 0;
				}
			}
			throw new ArgumentException("object is not a SessionPriority");
		}

		#endregion IComparable Members
	}
}
