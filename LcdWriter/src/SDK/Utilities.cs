/*
 * Turns a count of seconds into a DateTime counted from DateTime.MinValue and formats it as a
 * clock string; for example, 3725 seconds gives "01:02:05" and 75 gives "01:15".
 */
using System;

namespace LcdWriter.SDK
{
	public class Utilities
	{
		static Utilities()
		{
		}

		public static String ToDateTimeString(DateTime dt)
		{
			if (dt.Hour > 0)
			{
				return dt.ToString("HH:mm:ss");
			}
			return dt.ToString("mm:ss");
		}

		public static DateTime ToDateTime(double seconds)
		{
			DateTime dt = DateTime.MinValue;
			dt = dt.AddSeconds(seconds);
			return dt;
		}
		public static DateTime ToDateTime(int seconds)
		{
			DateTime dt = DateTime.MinValue;
			dt = dt.AddSeconds(seconds);
			return dt;
		}
	}
}
