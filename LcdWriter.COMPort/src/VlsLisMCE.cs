/*
 * Drives a 20-column, two-row serial character display through single-byte commands. Render polls
 * each stored row on its own timer and advances its scroll position, then passes the visible slice
 * to RenderString. RenderString selects the row, opens a data write, and replaces a leading marker
 * character with a custom-character slot from the icons SetIcons uploaded. ShutDownDisplay blanks
 * and dims the display and forgets the icons, so the next SetIcons uploads them again.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Threading;
using LcdWriter.Shared;
using LcdWriter.Shared.SDK;
using LcdWriter.SDK;

namespace LcdWriter.COMPort
{
    public class VlsLisMCE : ILcdWriter
    {
        /// <summary>
        /// Command bytes sent to the device; Execute (0x00) ends a command.
        /// </summary>
        private enum Commands : byte
        {
            Execute = 0x00,
            Clear = 0xA0,
            TopRow = 0xA1,
            BottomRow = 0xA2,
            SetBrightness = 0xA5,
            WriteData = 0xA7,
            CustomChar = 0xAB,
            IconBlock = 0xAD,
            End = 0xAE
        }

        #region Class Variables

        private bool _disposed;
        /// <summary>
        /// Scroll repeat budget shared by both rows; SetString on either row resets it.
        /// </summary>
        private int totalRepeat;
        private int currrentRepeat;
        private object objLock = new object();
        private object iconLock = new object();
        private int columns;
        private int rows;
        private LCD_Line[] Lines;
        private SerialPort port;
        /// <summary>
        /// Icons last uploaded; their order gives the slot number written by WriteIcon. Null means
        /// nothing is uploaded yet.
        /// </summary>
        private LcdIconCollection configuredIcons;
        #endregion

        #region Constructors

        /// <summary>
        /// VlsLisMCE Constructor
        /// </summary>
        public VlsLisMCE()
        {
            columns = 20;
            rows = 2;
            Lines = new LCD_Line[rows];
            for (int i = 0; i < rows; i++) Lines[i] = new LCD_Line();
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Row 1 selects the bottom row; any other value selects the top row.
        /// </summary>
        public void SetRow(int y)
        {
            if (y == 1)
            {
                Write(Commands.BottomRow);
            }
            else
            {
                Write(Commands.TopRow);
            }

            Write(Commands.Execute); //this it to tell the display to move to the next cell
        }

        private void Write(Commands data)
        {
            Write((byte)data);
        }

        private void Write(byte data)
        {
            byte[] bDat = new byte[] { data };
            Write(bDat);
        }

        private void Write(byte[] buffer)
        {
            if (port != null && port.IsOpen)
            {
                lock (objLock)
                {
                    port.Write(buffer, 0, buffer.Length);
                }
            }
        }

        /// <summary>
        /// The two flags let RenderString build a single write from an icon byte, text and a final
        /// Execute.
        /// </summary>
        private void Write(string data, bool sendWriteData, bool sendExecute)
        {
            if (sendWriteData) Write(Commands.WriteData);
            if (port != null && port.IsOpen)
            {
                lock (objLock)
                {
                    port.Write(data);
                }
            }
            if (sendExecute) Write(Commands.Execute);
        }

        /// <summary>
        /// Writes the custom-character slot of the first uploaded icon of that type. Slot 0 is sent
        /// as byte 8, because 0 is the Execute value. If no icon matches or none are uploaded,
        /// nothing is written.
        /// </summary>
        private void WriteIcon(IconType icon)
        {
            if (configuredIcons != null)
            {
                for (int i = 0; i < configuredIcons.Count; i++)
                {
                    if (configuredIcons[i].IconType == icon)
                    {
                        if (i == 0)
                        {
                            Write((byte)8);
                        }
                        else
                        {
                            Write((byte)i);
                        }                        
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Forgetting the icons lets the SetIcons guard upload them again after wake-up.
        /// </summary>
        private void ShutDownDisplay()
        {
            Clear();
            Write(Commands.End);
            SetBrightness(Brightness.Off);
            //clear the configured icons, otherwise there are weird things when the display wakes up
            lock (iconLock)
            {
                configuredIcons = null;
            }
        }

        /// <summary>
        /// Sends Clear, SetBrightness, the enum value as one byte, then Execute; the value byte is
        /// the only thing that varies with the argument.
        /// </summary>
        private void SetBrightness(Brightness value)
        {
            switch (value)
            {
                case Brightness.Full:
                    break;
                case Brightness.SeventyFive:
                    break;
                case Brightness.Fifty:
                    break;
                case Brightness.TwentyFive:
                    break;
                case Brightness.Off:
                    break;
                default:
                    break;
            }
            Write(Commands.Clear);
            Write(Commands.SetBrightness);
            Write((byte)value);
            Write(Commands.Execute);
        }

        /// <summary>
        /// Masks each byte to its low 5 bits, for example 0xFF becomes 0x1F. It pauses 5 ms between
        /// bytes, so a 7-byte icon takes about 35 ms.
        /// </summary>
        private void SetIcon(LcdIcon icon)
        {
            foreach (byte dat in icon.IconValue)
            {
                Write((byte)(dat & 0x1F));
                Thread.Sleep(5);
            }
        }

        #endregion

        #region IDisposable Members

        protected void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing && port != null)
                {
                    // The display is blanked and dimmed while the port is still open, before it is
                    // released.
                    ShutDownDisplay();
                        lock (objLock)
                        {
                            try
                            {
                                if (port.IsOpen)
                                {
                                    port.DiscardInBuffer();
                                    port.DiscardOutBuffer();
                                    port.BaseStream.Dispose();
                                }
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.ToString());
                            }
                            port.Dispose();
                        }
                    port = null;
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region ILcdWriter Implementation

        public void Clear()
        {
            Write(Commands.Clear);
            Write(Commands.Execute); //this it to tell the display to wait
        }

        public void Standby()
        {
            ShutDownDisplay();
        }

        /// <summary>
        /// Port name, speed and brightness are read from a new BaseSettings instance on every call.
        /// If the open fails, port stays null, so the display writes that follow are dropped.
        /// </summary>
        public void Init()
        {
            //Read the settings
            BaseSettings _bs = new BaseSettings();
            //Initialize the port
            Thread.Sleep(100);  // seems to help stop a port busy error when Init() gets called directly after StandbyMode() (if StandbyMode() calls port.Dispose() 
                                // immediately before Init() is called, Windows needs some time to release the port)
            if (port == null)
            {
                lock (objLock)
                {
                    try
                    {
                        port = new SerialPort(_bs.PortName, _bs.PortSpeed, Parity.None, 8, StopBits.One);
                        port.Encoding = ASCIIEncoding.ASCII;
                        port.Open();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                        port = null; // the next Init tries again
                        Thread.Sleep(100);  //this will lock the thread a little while until the port becommes available
                    }
                }
            }

            //Initialize the display
            SetBrightness(_bs.Brightness);
            Clear();
            Thread.Sleep(100);  //this will lock the thread a little while until the port becomes available
        }

        /// <summary>
        /// This function is used by the adaptor to redraw the display.
        /// </summary>
        public void Render()
        {
            string buffer = new string('c', columns);
            for (byte y = 0; y < rows; y++)
            {
                if (Lines[y].lrt == 0) //not initialized
                { Lines[y].lrt = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - Lines[y].freq; }

                else if (((DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - Lines[y].lrt) >= Lines[y].freq)
                {
                    // Reset when the remaining text fits the 20 columns. The wrap copy makes the
                    // view at that point equal to the one at pos 0. The row stops scrolling once
                    // the shared repeat count reaches totalRepeat.
                    if ((Lines[y].line.Length - Lines[y].pos) <= columns)
                    {
                        if (currrentRepeat >= totalRepeat) Lines[y].scrollable = false;
                        Lines[y].pos = 0;
                        if (Lines[y].scrollable) currrentRepeat++; // a static row repeats nothing
                    }

                    if (Lines[y].line.Length > columns)
                    {
                        // This display takes no extra characters for a leading marker, which still
                        // uses one of the 20 cells.
                        buffer = Lines[y].line.Substring(Lines[y].pos, columns);
                    }
                    else
                    {
                        buffer = Lines[y].line.Substring(Lines[y].pos, Lines[y].line.Length);
                        buffer = buffer.PadRight(columns);
                    }

                    // Only scrolling rows advance; the slice for this call was already taken.
                    if (Lines[y].scrollable) Lines[y].pos += 1;
                    RenderString(y, buffer);
                    Lines[y].lrt = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
                }
            }
        }

        /// <summary>
        /// Each call rewrites the whole row: a row select, then WriteData, then the first cell,
        /// then the rest with a closing Execute.
        /// </summary>
        public void RenderString(byte row, string buffer)
        {
            //Set the correct row position
            SetRow(row);

            //Initialize a string
            Write(Commands.WriteData);

            //Check for icon
            string c = buffer[0].ToString();

            if (c == ">") //forward
            {
                WriteIcon(IconType.FastForward);
            }
            else if (c == "<") //reverse
            {
                WriteIcon(IconType.Rewind);
            }
            else if (c == "}")
            {
                WriteIcon(IconType.SkipForward);
            }
            else if (c == "{")
            {
                WriteIcon(IconType.SkipBack);
            }
            else if (c == "$")
            {
                WriteIcon(IconType.Play);
            }
            else if (c == "@")
            {
                WriteIcon(IconType.Record);
            }
            else if (c == "|")
            {
                WriteIcon(IconType.Pause);
            }
            else if (c == "+")
            {
                WriteIcon(IconType.Stop);
            }
            else
            {
                //not an icon
                Write(c, false, false);
            }

            // A one-character buffer still gets Execute, so every data write is closed.
            if (buffer.Length > 1)
            {
                Write(buffer.Substring(1), false, true);
            }
            else
                Write(Commands.Execute);
        }

        /// <summary>
        /// Keeps the new text only up to the stored length, which for a scrolling row includes the
        /// separator and wrap, then rebuilds both. For example, 20 kept characters plus a
        /// 3-character separator plus 20 wrapped gives 43.
        /// </summary>
        public void ReviseString(int index, string buffer)
        {
            int length;

            length = Lines[index].line.Length; // of a scrolling row, with its separator and wrap
            Lines[index].line = buffer.Substring(0, Math.Min(length, buffer.Length));

            if (Lines[index].scrollable)
            {
                Lines[index].line += Lines[index].sep;
                Lines[index].line += Lines[index].line.Substring(0, Math.Min(columns, Lines[index].line.Length));
            }
        }

        /// <summary>
        /// Scrolling rows gain the separator and a copy of their first 20 characters, and the
        /// shared repeat count is reset.
        /// </summary>
        public void SetString(int index, string buffer, bool scroll, string sep, long rate, int repeat)
        {
            Lines[index].line = buffer;
            Lines[index].sep = sep;
            Lines[index].scrollable = scroll;
            Lines[index].freq = rate;
            Lines[index].pos = 0;

            if (scroll)
            {
                Lines[index].line += Lines[index].sep;
                Lines[index].line += Lines[index].line.Substring(0, Math.Min(columns, Lines[index].line.Length));
                totalRepeat = repeat;
                currrentRepeat = 0;
            }
        }

        /// <summary>
        /// Uploads only when no icons are held, so repeated calls keep the first set until
        /// ShutDownDisplay clears it.
        /// </summary>
        public void SetIcons(LcdIconCollection icons)
        {
            lock (iconLock)
            {
                if (configuredIcons == null)
                {
                    configuredIcons = icons;

                    Write(Commands.IconBlock);
                    Write(Commands.Execute);

                    foreach (LcdIcon buffer in icons)
                    {
                        SetIcon(buffer);
                    }
                }
            }
        }

        public int GetColumns()
        {
            return columns;
        }

        public int GetRows()
        {
            return rows;
        }

        #endregion
    }
}
