/*
 * Holds one display line's text, separator, scroll flag and counters, starting with 275- and
 * 3-character filler strings.
 */
using LcdWriter.SDK;

namespace LcdWriter.Shared
{
	public class LCD_Line
	{
		public long		freq;
		public string	line;
		public long		lrt;
		public int		pos;
		public bool		scrollable;
		public string	sep;

		public LCD_Line()
		{
			line		= new string('a',275);
			sep			= new string('a',3);
			scrollable	= false;
			freq		= 33;
			lrt			= 0;
			pos			= 0;
		}
	}
}
