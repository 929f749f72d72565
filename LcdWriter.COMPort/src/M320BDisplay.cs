/*
 * Drives a 14-column, two-row serial display that also reports remote-control keys and a volume
 * knob. Text reaches it as framed write commands, and icons are switched on and off with command
 * bytes. Render polls each stored row on its own timer and scrolls it, then hands the visible
 * slice to RenderString. RenderString strips a leading icon marker and writes only the row
 * selected by writeRow. Incoming bytes and CTS/DSR pin changes become OnKey events. DetectDisplay
 * probes every serial port for a reply beginning with ".M", which port_DataReceived signals
 * through _reDetect.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using LcdWriter.Shared;
using LcdWriter.Shared.SDK;
using LcdWriter.SDK;

namespace LcdWriter.COMPort
{
    public class M320BDisplay : ILcdWriter, IRemoteControl, LcdWriter.Shared.SDK.IDetectDisplay
    {
        /// <summary>
        /// Protocol bytes sent to or matched from the device; the arrays are sent as they are, as
        /// prefixes.
        /// </summary>
        private struct Commands
        {
            public const byte Exec = 0x01;
            public const byte EOL = 0x09;
            public const byte Ping = 0x90;
            public const byte Find = 0x96;
            public const byte Command = 0x97;
            public const byte RemoteCommand = 0x7E;
            public static byte[] WriteData = new byte[] { 0x93, Exec }; //Write Data
            public static byte[] Success = new byte[] { 0xFB, 0x82 };
            public const byte KnobMute = 0x82;
        }

        /// <summary>
        /// Icon positions on the top line; the numeric values 1 to 14 are the indices that
        /// ToggleIcon and ClearIconState send after Commands.Command.
        /// </summary>
        private enum TopLineStatus : byte
        {
            None,
            DVD,
            Movie,
            Music,
            TV,
            Photo,
            Radio,
            Play,
            Pause,
            Stop,
            Record,
            Res480,
            Res720,
            Res1080,
            MobileSync
        }

        #region Class Variables

        private bool _disposed;
        /// <summary>
        /// Scroll repeat budget set by SetString; one pair is shared by both rows, so a later
        /// SetString on either row resets it for both.
        /// </summary>
        private int totalRepeat;
        private int currrentRepeat;
        private object objLock = new object();
        private object renderLock = new object();
        private object readLock = new object();
        private int columns;
        private int rows;
        /// <summary>
        /// Index of the Lines row whose text is sent to the device; RenderString changes it
        /// according to the icon marker it sees.
        /// </summary>
        private int writeRow = 1;
        /// <summary>
        /// Last text sent, so that RenderString skips writing an unchanged string.
        /// </summary>
        private string lastRender = String.Empty;
        private LCD_Line[] Lines;
        private BaseSettings _bs = new BaseSettings();
        private SerialPort port;
        private TopLineStatus currentIcon = TopLineStatus.None;
        /// <summary>
        /// Key code from the last non-0x7E byte; it is raised when a later 0x7E byte arrives,
        /// possibly in another read.
        /// </summary>
        private byte commandBuffer;
        private bool isRepeat;
        private AutoResetEvent _reDetect;
        private bool _foundPort;
        private int pinChangeEventCounter;
        /// <summary>
        /// Ticks of the last CTS/DSR change; a gap longer than millisecondsBetweenKnobEvents starts
        /// a new knob gesture.
        /// </summary>
        private long lastEventTicks;
        /// <summary>
        /// Direction reported first in the current knob gesture; later groups of four changes
        /// repeat it instead of re-reading the pin.
        /// </summary>
        private RemoteKeys? lastKnobEvent = null;
        private readonly long millisecondsBetweenKnobEvents = 20;
        #endregion

        #region Constructors

        /// <summary>
        /// M320BDisplay Constructor
        /// </summary>
        public M320BDisplay()
        {
            columns = 14;
            rows = 2;
            Lines = new LCD_Line[rows];
            for (int i = 0; i < rows; i++) Lines[i] = new LCD_Line();
        }

        #endregion

        #region Private Functions

        private void Write(byte data)
        {
            byte[] bDat = new byte[] { data };
            Write(bDat);
        }

        /// <summary>
        /// Every other write overload ends here; objLock serialises writes from callers and event
        /// threads, and a closed or missing port drops the bytes without error.
        /// </summary>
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
        /// Frames text as WriteData (0x93 0x01), then the characters, then EOL (0x09). Nothing is
        /// sent when the settings say RemoteOnly.
        /// </summary>
        private void Write(string data)
        {
            if (_bs.RemoteOnly) return;

            Write(Commands.WriteData);
            if (port != null && port.IsOpen)
            {
                lock (objLock)
                {
                    port.Write(data);
                }
            }
            Write(Commands.EOL);
        }

        /// <summary>
        /// Copies only the bytes actually read into an array sized to fit; with no open port it
        /// returns an empty array.
        /// </summary>
        private byte[] Read()
        {
            byte[] bytesRead = new byte[512];
            int bytesCount = 0;
            if (port != null && port.IsOpen)
            {
                lock (objLock)
                {
                    bytesCount = port.Read(bytesRead, 0, 512);
                }               
            }
            byte[] buffer = new byte[bytesCount];
            for (int i = 0; i < bytesCount; i++)
            {
                buffer[i] = bytesRead[i];
            }
            return buffer;
        }

        /// <summary>
        /// Sends Command, the icon index, then 0x02 to light it or Exec (0x01) to turn it off.
        /// </summary>
        private void ToggleIcon(TopLineStatus Position, bool On)
        {
            lock (objLock)
            {
                if (On)
                {
                    Write(new[] { Commands.Command, (byte)Position, (byte)0x02 });
                }
                else
                {
                    Write(new[] { Commands.Command, (byte)Position, Commands.Exec });
                }
            }
        }

        /// <summary>
        /// Only Stop, Record, Pause and Play map to an icon position; any other type leaves pos at
        /// None and that is what gets toggled. Changing to a different icon first turns all icons
        /// off, so at most one stays lit.
        /// </summary>
        private void WriteIcon(IconType icon)
        {
            var pos = TopLineStatus.None;

            switch (icon)
            {
                case IconType.Stop:
                    pos = TopLineStatus.Stop;
                    break;
                case IconType.Record:
                    pos = TopLineStatus.Record;
                    break;
                case IconType.Pause:
                    pos = TopLineStatus.Pause;
                    break;
                case IconType.Play:
                    pos = TopLineStatus.Play;
                    break;
            }

            if (currentIcon != pos)
            {
                ClearIconState();
            }

            ToggleIcon(pos, true);
            currentIcon = pos;

        }

        private void ClearIconState()
        {
            FileLogger.Log(FileLoggerLevel.Everything, "ClearIconState");
            if (_bs.RemoteOnly) return;

            lock (objLock)
            {
                // Indices 1 to 14 cover every TopLineStatus value except None.
                for (int i = 1; i < 15; i++)
                {
                    Write(new[] { Commands.Command, (byte)i, Commands.Exec });
                }
            }
        }

        /// <summary>
        /// Moves the leading "h:mm XX" time behind the "m/d" part and drops any "/year", then
        /// centres the result. For example, a 10-character result leaves 4 spaces, so 2 go in front
        /// and PadRight fills it back to 14.
        /// </summary>
        private string CleanDate(string buffer)
        {
            string temp = Regex.Replace(buffer, @"^(\d{1,2}:\d\d \w\w) (\d{1,2}/\d{1,2})/?\d*", "$2 $1", RegexOptions.Compiled);
            // Center text
            int space = columns - temp.Length;
            // A result of 13 or more characters, or one longer than the display, gets no leading
            // padding.
            if (space > 1)
            {
                int padding = space / 2;
                StringBuilder sb = new StringBuilder(columns);
                for (int w = 0; w < padding; w++)
                {
                    sb.Append(" ");
                }
                sb.Append(temp);
                temp = sb.ToString();
            }
            return temp.PadRight(columns, ' ');
        }

        #endregion

        #region Events

        /// <summary>
        /// Reads of 1 to 3 bytes are key codes. Replies over 4 bytes that start with ".M" are
        /// detection answers. A 4-byte read matches neither branch and is dropped.
        /// </summary>
        private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (e.EventType == SerialData.Chars)
            {
                FileLogger.Log(FileLoggerLevel.Everything, "DataReceived");
                lock (readLock)
                {
                    byte[] buffer = new byte[port.ReadBufferSize];
                    int buffer_length = port.Read(buffer, 0, port.ReadBufferSize);
                    string msg = System.Text.Encoding.ASCII.GetString(buffer, 0, buffer_length);
                    if (buffer_length > 0 && buffer_length < 4)
                    {
                        try
                        {
                            for (int i = 0; i < buffer_length; i++)
                            {
                                if (buffer[i] != Commands.RemoteCommand)
                                {
                                    // A new code starts a fresh press, so the next 0x7E reports it
                                    // as a first press rather than a repeat.
                                    commandBuffer = buffer[i];
                                    isRepeat = false;
                                    if (buffer_length == 1 && buffer[i] == Commands.KnobMute)
                                    {
                                        //knob @ position 0, send mute
                                        if (OnKey != null) OnKey(null, new RemoteKeyEvent(RemoteKeys.Mute));
                                    }
                                }
                                else
                                {
                                    // Each 0x7E raises the stored code. After the first raise
                                    // isRepeat is true, so further 0x7E bytes without a new code
                                    // are reported as repeats.
                                    if (OnKey != null) OnKey(null, new RemoteKeyEvent((RemoteKeys)commandBuffer, isRepeat));
                                    isRepeat = true;
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else if (buffer_length > 4 && msg.IndexOf(".M") == 0)
                    {
                        // DetectDisplay waits on _reDetect and then checks this flag to accept the
                        // port being probed.
                        _foundPort = true;
                        if (_reDetect != null) _reDetect.Set();
                    }
                }
            }
        }

        // This vfd allows for a change of knob state to be detect by the pin change since it has no state

        void port_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            // Only CTS and DSR changes come from the knob; other pin events are ignored.
            if (e.EventType != SerialPinChange.CtsChanged && e.EventType != SerialPinChange.DsrChanged) return;

            //debounce the events, knob click gives us 4 where rotation only gives us 1
            DateTime now = DateTime.Now;
            if ((now.Ticks - lastEventTicks) > (millisecondsBetweenKnobEvents * TimeSpan.TicksPerMillisecond))
            {
                lastKnobEvent = null;
            }
            lastEventTicks = DateTime.Now.Ticks;
            pinChangeEventCounter++;

            // A key fires on every fourth change. The pin that completes the group picks the
            // direction, CTS for down and DSR for up, unless the gesture already has one.
            if (pinChangeEventCounter >= 4)
            {
                var handler = OnKey;
                if (lastKnobEvent != null)
                {
                  
                    if (handler != null) handler(null, new RemoteKeyEvent(lastKnobEvent.Value));  
                    
                }
                else if (e.EventType == SerialPinChange.CtsChanged)//1 CCW  0101
                {
                    if (handler != null) handler(null, new RemoteKeyEvent(RemoteKeys.VolumeDown));
                    lastKnobEvent = RemoteKeys.VolumeDown;
                }
                else //2 CW 1010
                {
                    if (handler != null) handler(null, new RemoteKeyEvent(RemoteKeys.VolumeUp));
                    lastKnobEvent = RemoteKeys.VolumeUp;
                }
                // The counter restarts per group of four, but lastKnobEvent survives until a pause
                // longer than 20 ms.
                pinChangeEventCounter = 0;
            }
        }

        #endregion

        #region ILcdWriter Implementation

        /// <summary>
        /// Turns icons off and then writes 14 spaces, the full column width, through the framed
        /// text write.
        /// </summary>
        public void Clear()
        {
            FileLogger.Log(FileLoggerLevel.Everything, "Clear");
            ClearIconState();
            Write("              "); //That'll blank out the display! (uses fast write command)
        }

        /// <summary>
        /// Standby reads a fresh BaseSettings instance, so it uses the current CleanupOnStandby
        /// value rather than the one loaded at construction.
        /// </summary>
        public void Standby()
        {
            FileLogger.Log(FileLoggerLevel.Everything, "Standby");
            Clear();
            BaseSettings _bsInit = new BaseSettings();
            if (_bsInit.CleanupOnStandby)
            {
                try
                {
                    try
                    {
                        lock (objLock)
                        {
                            try
                            {
                                if (port.IsOpen)
                                {
                                    port.DiscardInBuffer();
                                    port.DiscardOutBuffer();
                                    // The stream is disposed inside its own try so that failures
                                    // there still let port.Dispose run.
                                    port.BaseStream.Dispose();
                                }
                            }
                            catch (Exception)
                            {
                            }
                            port.Dispose();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    // The finally clears the field whatever failed, so the next Init always opens
                    // a new port.
                    port = null;
                }
            }
        }

        /// <summary>
        /// With CleanupOnStandby, an existing port is disposed and reopened. The 100 ms pause comes
        /// before the new open.
        /// </summary>
        public void Init()
        {
            FileLogger.Log(FileLoggerLevel.Everything, "Init: {0}", port == null);
            //Initialize the port
            if (_bs.CleanupOnStandby && port != null)
            {
                lock (objLock)
                {
                    port.Dispose();
                }
                port = null;
            }

            Thread.Sleep(100);  

            //Setup the port
            if (port == null)
            {
                FileLogger.Log(FileLoggerLevel.Everything, "Init: pre lock");
                lock (objLock)
                {
                    FileLogger.Log(FileLoggerLevel.Everything, "Init: post lock");
                    try
                    {
                        port = new SerialPort(_bs.PortName, 57600, Parity.None, 8, StopBits.One);
                        port.Encoding = ASCIIEncoding.ASCII;
                        port.WriteBufferSize = 2048;
                        port.ReadBufferSize = 2048;
                        port.ReadTimeout = 1000;
                        // Both handlers are attached before Open, so key and knob events can
                        // arrive as soon as the port opens.
                        port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
                        port.PinChanged += new SerialPinChangedEventHandler(port_PinChanged);
                        port.Open();
                        FileLogger.Log(FileLoggerLevel.Everything, "Init: open");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                        port = null; // the next Init tries again
                        Thread.Sleep(100);  //this will lock the thread a little while until the port becommes available

                    }
                }
            }
            // If opening failed, port is null and these writes are silently dropped.
            Write(Commands.Find); //flush the write buffer
            Clear();   //clears the display
            Thread.Sleep(100);  //this will lock the thread a little while until the port becomes available
        }

        /// <summary>
        /// This function is used by the adaptor to redraw the display.
        /// </summary>
        public void Render()
        {
            // Rows with lrt 0 are first set to now minus freq, so the next call sees an elapsed
            // time of at least freq and draws them at once.
            if (_bs.RemoteOnly) return;

            string buffer = new string('c', columns);
            for (byte y = 0; y < rows; y++)
            {
                if (Lines[y].lrt == 0) //not initialized
                { Lines[y].lrt = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - Lines[y].freq; }

                else if (((DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - Lines[y].lrt) >= Lines[y].freq)
                {
                    // Scrolling rows carry a copy of their first 14 characters at the end. For
                    // example, 20 characters plus a 3-character separator plus 14 gives 37, and
                    // the reset happens at pos 23, where the view equals the one at pos 0. The
                    // repeat budget is checked before counting, so the row stops scrolling once
                    // currrentRepeat reaches totalRepeat.
                    if ((Lines[y].line.Length - Lines[y].pos) <= columns)
                    {
                        if (currrentRepeat >= totalRepeat) Lines[y].scrollable = false;
                        Lines[y].pos = 0;
                        if (Lines[y].scrollable) currrentRepeat++; // a static row repeats nothing
                    }

                    if (Lines[y].line.Length > columns)
                    {
                        int shift = 0;
                        //Account for shifted rows
                        if (System.Text.RegularExpressions.Regex.IsMatch(Lines[y].line, @"^[>|<|@|{|}|$|\||\+]"))
                        {
                            // A leading icon marker is removed by RenderString, so two extra
                            // characters are taken to keep the text width. For example, at pos 0
                            // of a 37-character line, 16 characters are taken.
                            shift = 2;
                        }
                        buffer = Lines[y].line.Substring(Lines[y].pos, Math.Min(columns + shift, Lines[y].line.Length - Lines[y].pos));
                    }
                    else
                    {
                        buffer = Lines[y].line.Substring(Lines[y].pos, Lines[y].line.Length);
                        buffer = buffer.PadRight(columns);
                    }

                    // Only scrolling rows advance; the slice for this call was taken before the
                    // increment.
                    if (Lines[y].scrollable) Lines[y].pos += 1;
                    RenderString(y, buffer);
                    Lines[y].lrt = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
                }
            }
        }

        /// <summary>
        /// The first character may be an icon marker that selects the icon and the row to show.
        /// Text is cleaned by CleanDate and sent only when row equals writeRow and differs from
        /// lastRender. renderLock keeps the icon state and the writeRow change together.
        /// </summary>
        public void RenderString(byte row, string buffer)
        {
            if (_bs.RemoteOnly) return;

            lock (renderLock)
            {
                string temp = String.Empty;
                //Check for icon
                string c = buffer[0].ToString();

                if (c == ">")
                {
                    //forward
                    WriteIcon(IconType.FastForward);
                    writeRow = 1;
                }
                else if (c == "<")
                {
                    //reverse
                    WriteIcon(IconType.Rewind);
                    writeRow = 1;
                }
                else if (c == "}")
                {
                    WriteIcon(IconType.SkipForward);
                    writeRow = 1;
                }
                else if (c == "{")
                {
                    WriteIcon(IconType.SkipBack);
                    writeRow = 1;
                }
                else if (c == "$")
                {
                    //Play
                    WriteIcon(IconType.Play);
                    writeRow = 1;
                }
                else if (c == "@")
                {
                    //record
                    WriteIcon(IconType.Record);
                    // Record is the only marker that selects row 0; every other marker selects row
                    // 1.
                    writeRow = 0;
                }
                else if (c == "|")
                {
                    //Pause;
                    WriteIcon(IconType.Pause);
                    writeRow = 1;
                }
                else if (c == "+")
                {
                    //Stop
                    WriteIcon(IconType.Stop);
                    writeRow = 1;
                }
                else
                {
                    //don't have any icons
                    if (row == 1 && currentIcon != TopLineStatus.None)
                    {
                        // A plain row 1 after an icon was showing turns icons off and keeps row 1
                        // as the written row.
                        writeRow = 1;
                        ClearIconState();
                        currentIcon = TopLineStatus.None;
                    }

                    if (writeRow == row)
                    {
                        temp = CleanDate(buffer.Trim());

                        if (temp != lastRender)
                            Write(temp);
                        //Save for comparison
                        lastRender = temp;
                    }
                    return;
                }
                //we did have an icon

                if (buffer.Length > 1 && writeRow == row)
                {
                    temp = CleanDate(buffer.Substring(1).Trim());

                    if (temp != lastRender)
                        Write(temp);
                    //Save for comparison
                    lastRender = temp;
                }
            }
        }

        /// <summary>
        /// Truncates the new text to the stored length, which for a scrolling row already includes
        /// the separator and wrap, then rebuilds both. For example, with a stored 37 characters and
        /// new text of 20, 20 are kept and 3 plus 14 are appended, giving 37 again.
        /// </summary>
        public void ReviseString(int index, string buffer)
        {
            if (_bs.RemoteOnly) return;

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
        /// A scrolling row gets the separator plus a copy of its first 14 characters appended,
        /// which lets Render take a full window up to the wrap point. Scrolling also resets the
        /// shared repeat count.
        /// </summary>
        public void SetString(int index, string buffer, bool scroll, string sep, long rate, int repeat)
        {
            if (_bs.RemoteOnly) return;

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
        /// The icon collection is not kept; the call only clears the display.
        /// </summary>
        public void SetIcons(LcdIconCollection icons)
        {
            FileLogger.Log(FileLoggerLevel.Everything, "SetIcons");
            if (_bs.RemoteOnly) return;

            Clear();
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

        #region IDisposable Members

        /// <summary>
        /// Blanks the display and turns icons off before closing, then releases the port; a second
        /// call does nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            FileLogger.Log(FileLoggerLevel.Everything, "Dispose Display: {0}", disposing);
            if (!_disposed)
            {
                if (disposing && port != null)
                {
                    Clear();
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

        #region IRemoteControl Members

        public event EventHandler<RemoteKeyEvent> OnKey;

        #endregion

        #region IDetectDisplay Members

        public DisplayType GetDisplayType()
        {
            return DisplayType.USBCOMPort;
        }

        /// <summary>
        /// Probes every port name in turn. It sends Find and waits up to 2 s for port_DataReceived
        /// to signal a ".M" reply. Each probed port, including the one found, is closed again, and
        /// Init reopens by the configured name.
        /// </summary>
        public string DetectDisplay()
        {
            string found = String.Empty;
            _reDetect = new AutoResetEvent(false);
            List<string> errors = new List<string>();
            try
            {
                string[] ports = SerialPort.GetPortNames();
                // The loop variable shadows the field, so the field is reached through this.port.
                foreach (string port in ports)
                {
                    try
                    {
                        this.port = new SerialPort(port, 57600, Parity.None, 8, StopBits.One);
                        this.port.Encoding = ASCIIEncoding.ASCII;
                        this.port.WriteBufferSize = 2048;
                        this.port.ReadBufferSize = 2048;
                        this.port.ReadTimeout = 2000; //2 second
                        this.port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
                        this.port.Open();
                        Write(Commands.Find); //flush the write buffer
                        if (_reDetect.WaitOne(2000)) //2 second
                        {
                            if (_foundPort)
                            {
                                found = port;
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        errors.Add(e.Message);
                    }
                    finally
                    {
                        try
                        {
                            if (this.port.IsOpen)
                            {
                                this.port.DiscardInBuffer();
                                this.port.DiscardOutBuffer();
                                this.port.BaseStream.Dispose();
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.ToString());
                        }
                        this.port.Dispose();
                        this.port = null;
                    }
                }
            }
            finally
            {
                _reDetect.Close();
                _reDetect = null;
            }
            // a port that failed to open does not hide the one found on another
            return errors.Count > 0 && found == String.Empty ? errors[0] : found;
        }

        #endregion
    }
}
