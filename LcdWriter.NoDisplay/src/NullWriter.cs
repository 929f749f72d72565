/*
 * Display writer that discards every call while reporting a fixed size of 16 columns and 2 rows.
 */
using System;
using LcdWriter.SDK;
namespace LcdWriter.NoDisplay
{
	public class NullWriter : ILcdWriter, IDisposable
	{
		public NullWriter()
		{
		}
		public void Clear()
		{
		}
		public void Standby()
		{
			this.Clear();
		}
		public void Init()
		{
		}
		public void Render()
		{
		}
		public void RenderString(byte row, string buffer)
		{
		}
		public void ReviseString(int index, string buffer)
		{
		}
		public void SetString(int index, string buffer, bool scroll, string sep, long rate, int repeat)
		{
		}
		public void SetIcons(LcdIconCollection icons)
		{
		}
		public int GetColumns()
		{
			return 16;
		}
		public int GetRows()
		{
			return 2;
		}
		public void Dispose()
		{
		}
		/// <summary>
		/// Calls made through an IDisposable reference land here rather than on the public Dispose;
		/// both do nothing.
		/// </summary>
		void IDisposable.Dispose()
		{
		}
	}
}
