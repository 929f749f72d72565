/*
 * Stands in for a two-row, 14-column display by writing what would go to the device as lines in a
 * text log. Callers store row text with SetString or ReviseString, then call Render repeatedly.
 * Render scrolls each row on its own timer and passes the visible slice to RenderString, which
 * turns a leading marker character into an icon and writes only the text for the current writeRow.
 * All output goes through Write and WriteLog to one StreamWriter, which the constructor opens and
 * Dispose closes. Most output is skipped when BaseSettings.RemoteOnly is set.
 */
using System.Collections.Generic;
using System.IO.Ports;
using Microsoft.Win32;
using System.Threading;
using LcdWriter.Shared;
using LcdWriter.Shared.SDK;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections.Concurrent;
using System;
using System.IO;
using LcdWriter.SDK;
using System.Diagnostics;
namespace LcdWriter.NoDisplay
{
	public class Fake320B : ILcdWriter, IDisposable, IRemoteControl, IDetectDisplay
	{
		private object objLock = new object();
		private object renderLock = new object();
		private object readLock = new object();
		/// <summary>
		/// Protocol byte values; this class only logs their names, as the strings written by Write,
		/// Init and DetectDisplay.
		/// </summary>
		private struct Commands
		{
			public static byte Exec = 1;
			public static byte EOL = 9;
			public static byte Ping = 144;
			public static byte Find = 150;
			public static byte Command = 151;
			public static byte RemoteCommand = 126;
			public static byte[] WriteData = {
				147,
				Commands.Exec
			};
			public static byte[] Success = {
				251,
				130
			};
		}
		/// <summary>
		/// Top-line icon slots; WriteIcon maps only Stop, Record, Pause and Play to a slot and
		/// everything else to None.
		/// </summary>
		private enum TopLineStatus : byte
		{
			None = 0x0,
			DVD = 0x1,
			Movie = 0x2,
			Music = 0x3,
			TV = 0x4,
			Photo = 0x5,
			Radio = 0x6,
			Play = 0x7,
			Pause = 0x8,
			Stop = 0x9,
			Record = 0xA,
			Res480 = 0xB,
			Res720 = 0xC,
			Res1080 = 0xD,
			MobileSync = 0xE
		}
		/// <summary>
		/// Scroll repeat limit and count, shared by all rows: SetString on any scrolling row resets
		/// both, and each wrap of any scrollable row adds one to the count.
		/// </summary>
		private int totalRepeat;
		private int currrentRepeat;
		private int columns;
		private int rows;
		private LCD_Line[] Lines;
		/// <summary>
		/// Row that RenderString actually writes; a marker character sets it to 1, or to 0 for the
		/// record marker, and text for any other row is dropped.
		/// </summary>
		private int writeRow = 1;
		/// <summary>
		/// Last text written, shared across rows, so unchanged text is not logged again.
		/// </summary>
		private string lastRender = string.Empty;
		private TopLineStatus currentIcon;
		private BaseSettings _bs = new BaseSettings();
		private byte commandBuffer;
		private bool _disposed;
		private bool isRepeat;
		private AutoResetEvent _reDetect;
		private bool _foundPort;
		private StreamWriter sw;
		public Fake320B()
		{
			this.columns = 14;
			this.rows = 2;
			this.Lines = new LCD_Line[this.rows];
			for(int i = 0; i < this.rows; i++)
			{
				this.Lines[i] = new LCD_Line();
			}
			// Each instance logs to a new file named by a fresh GUID under BaseSettings.DataPath;
			// false means overwrite rather than append.
			this.sw = new StreamWriter(System.IO.Path.Combine(BaseSettings.DataPath, string.Format("{0}.txt", Guid.NewGuid().ToString())), false);
		}
		/// <summary>
		/// Logs one frame as three lines: the WriteData marker, the text, then the EOL marker.
		/// </summary>
		private void Write(string data)
		{
			if(this._bs.RemoteOnly)
			{
				return;
			}
			this.WriteLog("Commands.WriteData");
			this.WriteLog(data);
			this.WriteLog("Commands.EOL");
		}
		private void WriteLog(string Text)
		{
			this.WriteLog("{0}", Text);
		}
		private void WriteLog(string Format, params object[] arg)
		{
			try
			{
				// Flushes after each line so the log is current even if the writer is never
				// disposed; a formatting failure is logged in place of the line.
				this.sw.WriteLine(Format, arg);
				this.sw.Flush();
			}
			catch(Exception ex)
			{
				this.sw.WriteLine(ex.ToString());
				this.sw.Flush();
			}
		}
		private byte[] Read()
		{
			byte[] bytesRead = new byte[512];
			int bytesCount = 0;
			byte[] buffer = new byte[bytesCount];
			for(int i = 0; i < bytesCount; i++)
			{
				buffer[i] = bytesRead[i];
			}
			return buffer;
		}
		private void ToggleIcon(TopLineStatus Position, bool On)
		{
			lock(this.objLock)
			{
			}
		}
		private void WriteIcon(IconType icon)
		{
			TopLineStatus topLineStatus = TopLineStatus.None;
			switch(icon)
			{
			case IconType.Stop:
				topLineStatus = TopLineStatus.Stop;
				break;
			case IconType.Record:
				topLineStatus = TopLineStatus.Record;
				break;
			case IconType.Pause:
				topLineStatus = TopLineStatus.Pause;
				break;
			case IconType.Play:
				topLineStatus = TopLineStatus.Play;
				break;
			}
			// Switching to a different icon clears the old state first; repeating the same icon
			// only toggles it again.
			if(this.currentIcon != topLineStatus)
			{
				this.ClearIconState();
			}
			this.ToggleIcon(topLineStatus, true);
			this.currentIcon = topLineStatus;
		}
		private void ClearIconState()
		{
			FileLogger.Log(FileLoggerLevel.Everything, "ClearIconState");
			if(this._bs.RemoteOnly)
			{
				return;
			}
			lock(this.objLock)
			{
			}
		}
		private string CleanDate(string buffer)
		{
			// Moves a leading 'h:mm tt M/d' time stamp, with optional year digits, behind the date
			// to give 'M/d h:mm tt'; other text passes unchanged.
			string text = Regex.Replace(buffer, "^(\\d{1,2}:\\d\\d \\w\\w) (\\d{1,2}/\\d{1,2})/?\\d*", "$2 $1", RegexOptions.Compiled);
			int space = this.columns - text.Length;
			// Centres short text: with 14 columns, a 10-character text leaves space 4, gets 2
			// leading spaces, and PadRight adds 2 more. With space 1 or less no centring is done,
			// and text longer than the columns is not cut.
			if(space > 1)
			{
				int padding = space / 2;
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(this.columns);
				for(int i = 0; i < padding; i++)
				{
					stringBuilder.Append(" ");
				}
				stringBuilder.Append(text);
				text = stringBuilder.ToString();
			}
			return text.PadRight(this.columns, ' ');
		}
		private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			if(e.EventType == SerialData.Chars)
			{
				FileLogger.Log(FileLoggerLevel.Everything, "DataReceived");
				lock(this.readLock)
				{
				}
			}
		}
		public void Clear()
		{
			FileLogger.Log(FileLoggerLevel.Everything, "Clear");
			this.ClearIconState();
			// Fourteen spaces, one full row at the fixed column count.
			this.Write("              ");
		}
		public void Standby()
		{
			FileLogger.Log(FileLoggerLevel.Everything, "Standby");
			this.Clear();
		}
		public void Init()
		{
			FileLogger.Log(FileLoggerLevel.Everything, "Init: {0}", "Fake320B");
			// Logs the find command and a clear, with a 100 ms pause before and after.
			System.Threading.Thread.Sleep(100);
			this.WriteLog("Commands.Find");
			this.Clear();
			System.Threading.Thread.Sleep(100);
		}
		public void Render()
		{
			if(this._bs.RemoteOnly)
			{
				return;
			}
			string text = new string('c', this.columns);
			for(byte row = 0; row < this.rows; row++)
			{
				// The first pass for a row backdates its timestamp by one interval, so the next
				// Render call finds the interval already elapsed and draws the row.
				if(this.Lines[row].lrt == 0L)
				{
					this.Lines[row].lrt = System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - this.Lines[row].freq;
				}
				else
				{
					if(System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - this.Lines[row].lrt >= this.Lines[row].freq)
					{
						// At the wrap point, where no more than one screen of text remains, the
						// row returns to the start. With 14 columns, a 16-character buffer plus a
						// 3-character separator plus a 14-character wrap copy gives 33. At pos 19
						// the remaining 14 characters are the copy of the opening, so resetting to
						// 0 shows the same text without a jump.
						if(this.Lines[row].line.Length - this.Lines[row].pos <= this.columns)
						{
							// Once the shared repeat count reaches the limit, the row stops
							// scrolling and stays at pos 0.
							if(this.currrentRepeat >= this.totalRepeat)
							{
								this.Lines[row].scrollable = false;
							}
							this.Lines[row].pos = 0;
							if(this.Lines[row].scrollable)
							{
								// a static row repeats nothing
								this.currrentRepeat++;
							}
						}
						if(this.Lines[row].line.Length > this.columns)
						{
							int shift = 0;
							// RenderString consumes a leading marker character as an icon, so two
							// extra characters are taken to keep the slice long enough.
							if(Regex.IsMatch(this.Lines[row].line, "^[>|<|@|{|}|$|\\||+]"))
							{
								shift = 2;
							}
							text = this.Lines[row].line.Substring(this.Lines[row].pos, Math.Min(this.columns + shift, this.Lines[row].line.Length - this.Lines[row].pos));
						}
						else
						{
							// Short rows are shown whole and padded to the column width.
							text = this.Lines[row].line.Substring(this.Lines[row].pos, this.Lines[row].line.Length);
							text = text.PadRight(this.columns);
						}
						if(this.Lines[row].scrollable)
						{
							this.Lines[row].pos++;
						}
						this.RenderString(row, text);
						// The timestamp is taken after writing, so the interval counts from the
						// end of this render.
						this.Lines[row].lrt = System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
					}
				}
			}
		}
		public void RenderString(byte row, string buffer)
		{
			if(this._bs.RemoteOnly)
			{
				return;
			}
			lock(this.renderLock)
			{
				string text = string.Empty;
				// The first character selects an icon marker; marked rows are written without that
				// character.
				string c = buffer[0].ToString();
				if(c == ">")
				{
					this.WriteIcon(IconType.FastForward);
					this.writeRow = 1;
				}
				else if(c == "<")
				{
					this.WriteIcon(IconType.Rewind);
					this.writeRow = 1;
				}
				else if(c == "}")
				{
					this.WriteIcon(IconType.SkipForward);
					this.writeRow = 1;
				}
				else if(c == "{")
				{
					this.WriteIcon(IconType.SkipBack);
					this.writeRow = 1;
				}
				else if(c == "$")
				{
					this.WriteIcon(IconType.Play);
					this.writeRow = 1;
				}
				else if(c == "@")
				{
					this.WriteIcon(IconType.Record);
					// The record marker sets the write row to 0; every other marker sets it to 1.
					this.writeRow = 0;
				}
				else if(c == "|")
				{
					this.WriteIcon(IconType.Pause);
					this.writeRow = 1;
				}
				else if(c == "+")
				{
					this.WriteIcon(IconType.Stop);
					this.writeRow = 1;
				}
				else
				{
					// Plain text on row 1 while an icon is active clears the icon and makes row 1
					// the written row again.
					if(row == 1 && this.currentIcon != TopLineStatus.None)
					{
						this.writeRow = 1;
						this.ClearIconState();
						this.currentIcon = TopLineStatus.None;
					}
					// Only the row matching writeRow reaches the log; other rows are discarded.
					if(this.writeRow == row)
					{
						text = this.CleanDate(buffer.Trim());
						if(text != this.lastRender)
						{
							this.Write(text);
						}
						this.lastRender = text;
					}
					return;
				}
				if(buffer.Length > 1 && this.writeRow == row)
				{
					text = this.CleanDate(buffer.Substring(1).Trim());
					if(text != this.lastRender)
					{
						this.Write(text);
					}
					this.lastRender = text;
				}
			}
		}
		public void ReviseString(int index, string buffer)
		{
			if(this._bs.RemoteOnly)
			{
				return;
			}
			// of a scrolling row, with its separator and wrap
			int length = this.Lines[index].line.Length;
			// New text is cut to the old stored length, which for a scrolling row already includes
			// the separator and wrap copy. The separator and wrap copy are then appended again,
			// and the scroll position is left as is.
			this.Lines[index].line = buffer.Substring(0, Math.Min(length, buffer.Length));
			if(this.Lines[index].scrollable)
			{
				this.Lines[index].line += this.Lines[index].sep;
				this.Lines[index].line += this.Lines[index].line.Substring(0, Math.Min(this.columns, this.Lines[index].line.Length));
			}
		}
		public void SetString(int index, string buffer, bool scroll, string sep, long rate, int repeat)
		{
			if(this._bs.RemoteOnly)
			{
				return;
			}
			this.Lines[index].line = buffer;
			this.Lines[index].sep = sep;
			this.Lines[index].scrollable = scroll;
			this.Lines[index].freq = rate;
			// pos restarts at 0; freq is in milliseconds, matching the clock Render uses.
			this.Lines[index].pos = 0;
			if(scroll)
			{
				this.Lines[index].line += this.Lines[index].sep;
				// Appends the separator and a copy of up to one screen of the start, which Render
				// uses to wrap; it also sets the shared repeat limit and restarts the count.
				this.Lines[index].line += this.Lines[index].line.Substring(0, Math.Min(this.columns, this.Lines[index].line.Length));
				this.totalRepeat = repeat;
				this.currrentRepeat = 0;
			}
		}
		public void SetIcons(LcdIconCollection icons)
		{
			FileLogger.Log(FileLoggerLevel.Everything, "SetIcons");
			if(this._bs.RemoteOnly)
			{
				return;
			}
			this.Clear();
		}
		public int GetColumns()
		{
			return this.columns;
		}
		public int GetRows()
		{
			return this.rows;
		}
		protected void Dispose(bool disposing)
		{
			FileLogger.Log(FileLoggerLevel.Everything, "Dispose Display: {0}", disposing);
			if(!this._disposed)
			{
				// The writer is closed only on an explicit Dispose; _disposed makes further calls
				// no-ops.
				if(disposing && this.sw != null)
				{
					this.sw.Flush();
					this.sw.Close();
				}
				this._disposed = true;
			}
		}
		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		public event EventHandler<RemoteKeyEvent> OnKey;
		public DisplayType GetDisplayType()
		{
			return DisplayType.Fake320B;
		}
		public string DetectDisplay()
		{
			string found = string.Empty;
			// The event is created for each detection and closed in finally, so it exists only
			// while a scan runs.
			this._reDetect = new AutoResetEvent(false);
			List<string> errors = new List<string>();
			try
			{
				string[] portNames = SerialPort.GetPortNames();
				for(int i = 0; i < portNames.Length; i++)
				{
					string portName = portNames[i];
					try
					{
						this.WriteLog("Commands.Find");
						// Waits up to 2000 ms per port for the event to be signalled with
						// _foundPort set, and otherwise moves to the next port, so a full scan
						// takes up to 2 s per port.
						if(this._reDetect.WaitOne(2000) && this._foundPort)
						{
							found = portName;
							break;
						}
					}
					catch(Exception ex)
					{
						errors.Add(ex.Message);
					}
				}
			}
			finally
			{
				this._reDetect.Close();
				this._reDetect = null;
			}
			// Any caught exception takes precedence: the first error message is returned even when
			// a port was found. With no ports or no match the result is empty.
			if(errors.Count > 0)
			{
				return errors[0];
			}
			return found;
		}
	}
}
