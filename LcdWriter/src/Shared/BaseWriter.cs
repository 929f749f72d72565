/*
 * Drives a character LCD row by row: SetString stores each row's text, and repeated Render calls
 * cut a columns-wide window from every row whose interval has passed and hand it to RenderString.
 * RenderString maps a leading symbol to a custom icon and sends the rest through the abstract
 * device methods. Row count and width come from BaseSettings when the writer is built. Scrolling
 * rows carry a copy of their start after the separator so the window wraps without a gap.
 */
using System;
using LcdWriter.SDK;

namespace LcdWriter.Shared
{
	public abstract class BaseWriter : LcdWriter.SDK.ILcdWriter, IDisposable
	{
        protected int columns;
		protected int rows;
        protected LCD_Line[] Lines;
        private object objLock = new object();
		private object objWriteLock = new object();
        protected int totalRepeat;
        /// <summary>
        /// Shared by every row, not kept per row: SetString with scroll resets it to zero and sets
        /// totalRepeat, and Render counts each wrap of a scrolling row against it.
        /// </summary>
        protected int currrentRepeat;

		#region Abstract functions
		protected abstract void SetRow(byte y);

		protected abstract void WriteCustomChar(IconType icon);

		protected abstract void WriteText(string text);

		protected abstract void SetIcon(LcdIcon icon);

		protected abstract void Dispose(bool disposing);

		public abstract void Clear();

		public abstract void Init();
		#endregion

		/// <summary>
		/// Built with no child key, so Columns and Rows come from the base registry key or their
		/// defaults of 20 and 2.
		/// </summary>
		protected BaseSettings bs = new BaseSettings();
        protected LcdIconCollection configuredIcons;

        #region Constructors & Destructors
        public BaseWriter()
        {
			//Get configuration properties.
            columns = bs.Columns;
			rows = bs.Rows;
            // Row indexes passed to SetString, ReviseString and RenderString must be below rows.
            Lines = new LCD_Line[rows];
            for (int i = 0; i < rows; i++)
                Lines[i] = new LCD_Line();
        }
        #endregion

		public virtual void Render()
		{
			string buffer = new string('c', columns);
            lock (objLock)
            {
                // A row never drawn has lrt zero; backdating lrt by freq makes the row draw on the
                // next call instead of this one.
                for (int i = 0; i < rows; i++)
                {
                    //Set LCD timeout to current time
                    if (Lines[i].lrt == 0)
                        Lines[i].lrt = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - Lines[i].freq;
                    else
                    {
                        //Has LCD timeout expired
                        if (((DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - Lines[i].lrt) >= Lines[i].freq)
                        {
                            // Wraps once no more than one window remains. Example: "HELLO WORLD!"
                            // with sep " * " and 8 columns is stored as 23 characters (15 plus an
                            // 8-character copy); at pos 15 only 8 remain, so pos returns to 0, and
                            // windows 0 to 14 are shown in turn.
                            if ((Lines[i].line.Length - Lines[i].pos) <= columns)
                            {
                                // Once the shared counter reaches totalRepeat, the row stops
                                // scrolling and stays on its first window.
                                if (currrentRepeat >= totalRepeat)
                                {
                                    Lines[i].scrollable = false;
                                }
                                Lines[i].pos = 0;
                                // only a scrolling row counts a repeat, not a static one redrawn
                                if (Lines[i].scrollable)
                                    currrentRepeat++;
                            }
                            if (Lines[i].line.Length > columns)
								buffer = Lines[i].line.Substring(Lines[i].pos, columns);
                            else
                            {
                                buffer = Lines[i].line.Substring(Lines[i].pos, Lines[i].line.Length);
                                // Padding to the full width overwrites characters left on the row
                                // by longer earlier text.
                                buffer = buffer.PadRight(columns);
                            }

                            if (Lines[i].scrollable)
                                Lines[i].pos++;

                            RenderString((byte)i, buffer);
                            Lines[i].lrt = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                        }
                        
                    }//end else null check
                }
            }
		}

        public virtual void ReviseString(int index, string buffer)
		{
            lock (objLock)
            {
                // the stored line of a scrolling row also holds the separator and the wrap, so the
                // new text may be shorter than it
                int nLength = Lines[index].line.Length;
                // pos is left unchanged, so a scrolling row carries on from its current offset
                // with the new text.
                Lines[index].line = buffer.Substring(0, Math.Min(nLength, buffer.Length));

                //Are we Scrolling?
                if (Lines[index].scrollable)
                {
                    //Rebuild line to scroll
                    Lines[index].line += Lines[index].sep;
                    Lines[index].line += Lines[index].line.Substring(0, Math.Min(columns, Lines[index].line.Length));
                }
            }
		}


        /// <summary>
        /// Resets the row to its first window; rate is the redraw interval in milliseconds that
        /// Render compares against lrt.
        /// </summary>
        public virtual void SetString(int index, string buffer, bool scroll, string sep, long rate, int repeat)
        {
            lock (objLock)
            {
                Lines[index].line = buffer;
                Lines[index].sep = sep;
                Lines[index].scrollable = scroll;
                Lines[index].freq = rate;
                Lines[index].pos = 0;

                //Are we Scrolling?
                if (scroll)
                {
                    Lines[index].line = string.Format("{0}{1}", Lines[index].line, Lines[index].sep);
                    Lines[index].line += Lines[index].line.Substring(0, Math.Min(columns, Lines[index].line.Length));
                    this.totalRepeat = repeat;
                    currrentRepeat = 0;
                }
            }
        }

		public virtual int GetColumns()
		{
			return this.columns;
		}

		public virtual int GetRows()
		{
			return this.rows;
		}

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

		/// <summary>
		/// Uses objWriteLock rather than objLock, so device output is serialised both for Render,
		/// which already holds objLock, and for direct callers.
		/// </summary>
		public virtual void RenderString(byte row, string buffer)
		{
			lock (objWriteLock)
			{
				int pos = 0;
				SetRow(row);

				// Only the first character is checked for an icon symbol; an empty or null buffer
				// just selects the row.
				if (!String.IsNullOrEmpty(buffer))
				{ //possibly a custom char somewhere in the string
				  //only evaluate for charcter possibilities if it is not a char
				  //suspicion is that these are in the first few values of a string
					string evalNext = buffer[0].ToString();
					switch (evalNext)
					{
						case ">":
							WriteCustomChar(IconType.FastForward);
							pos++;
							break;
						case "<":
							WriteCustomChar(IconType.Rewind);
							pos++;
							break;
						case "}":
							WriteCustomChar(IconType.SkipForward);
							pos++;
							break;
						case "{":
							WriteCustomChar(IconType.SkipBack);
							pos++;
							break;
						case "$":
							WriteCustomChar(IconType.Play);
							pos++;
							break;
						case "@":
							WriteCustomChar(IconType.Record);
							pos++;
							break;
						case "|":
							WriteCustomChar(IconType.Pause);
							pos++;
							break;
						case "+":
							WriteCustomChar(IconType.Stop);
							pos++;
							break;
					}

					if (buffer.Length > pos)
						WriteText(buffer.Substring(pos));
				}
			}
		}

		public void SetIcons(LcdIconCollection icons)
		{
            this.configuredIcons = icons;
			// Each icon is sent to the device through SetIcon, and the display is cleared
			// afterwards.
			for (int i = 0; i < icons.Count; i++)
				SetIcon(icons[i]);
			this.Clear();
		}

		public virtual void Standby()
		{
			Clear();
		}
	}
}
