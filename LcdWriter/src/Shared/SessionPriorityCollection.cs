/*
 * Keeps session priorities in ascending priority order by re-sorting after each typed add, remove
 * or indexed assignment, so indexes shift.
 */
using System.Collections;

namespace LcdWriter.Shared
{
	public class SessionPriorityCollection:ArrayList
	{
		public void Add(SessionPriority o)
		{
			base.Add(o);
			Sort();
		}
		public void Remove(SessionPriority o)
		{
			base.Remove(o);
			Sort();
		}
		new public SessionPriority this[int i]
		{
			get {return (SessionPriority)base[i];}
			set {base[i]=value; Sort();}
		}
	}
}
