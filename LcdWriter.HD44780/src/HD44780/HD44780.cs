/*
 * Drives a character LCD wired to a PC parallel port, sending command and character bytes through
 * PPORT to a data port and to a control port two addresses above it. SetString stores each row's
 * text and scroll settings in Lines. Render is polled and redraws any row whose period has
 * elapsed, and RenderString and SetPos turn that row into controller writes. Init sends the
 * controller's reset and setup sequence. SetIcons loads custom glyphs that RenderString later
 * selects by mapping certain punctuation characters to icon codes, and the scroll repeat counters
 * are shared by all rows.
 */
using System;
using LcdWriter.HD44780;

namespace LcdWriter.HD44780 {
	/*
		Hitachi HD44780 Chip Set Styled LCDs
	*/
	public sealed class HD44780:SDK.ILcdWriter, IDisposable{
		private bool disposed = false;
		/// <summary>
		/// Scroll repeat limit and count, shared by every row: SetString with scroll resets both,
		/// and Render counts the wraps of any scrolling row against the limit.
		/// </summary>
		private int totalRepeat = 0;
		private int currrentRepeat = 0;
		/// <summary>
		/// Control-port bit values: LoadData and LoadInstruction combine one register value, one
		/// direction value and one enable value in each control write, e.g. 0x04+0x02+0x01 = 0x07.
		/// </summary>
		private byte Data_Register = 0x04;
		private byte Ins_Register = 0x00;
		private byte Port_Write = 0x00;
		private byte Port_Read = 0x02;
		/// <summary>
		/// Enable_High is 0x00 and Enable_Low 0x01, so this code treats a cleared bit 0 in the
		/// control write as the enable pulse.
		/// </summary>
		private byte Enable_High = 0x00;
		private byte Enable_Low = 0x01;

		/// <summary>
		/// Instruction codes are each one high bit, and the option values below are added to them,
		/// e.g. Set_Display + Display_On + Cursor_Off + Blink_Off = 0x0C.
		/// </summary>
		private byte Clear_Display = 0x01;
		private byte Return_Home = 0x02;
		private byte Set_Entry_Mode = 0x04;
		private byte Set_Display = 0x8;
		private byte Set_Cursor_and_Display_Shift = 0x10;
		private byte Set_Function = 0x20;
		private byte Set_CGRAM_Address = 0x40;
		private byte Set_DDRAM_Address = 0x80;

		private byte Increment_Address = 0x2;
		private byte Decrement_Address = 0x0;
		private byte Shift_Display_On = 0x1;
		private byte Shift_Display_Off = 0x0;
		private byte Display_On = 0x4;
		private byte Display_Off = 0x0;
		private byte Cursor_On = 0x2;
		private byte Cursor_Off = 0x0;
		private byte Blink_On = 0x1;
		private byte Blink_Off = 0x0;
		private byte Display_and_Cursor = 0x8;
		private byte Cursor = 0x0;
		private byte Left = 0x0;
		private byte Right = 0x4; 
		private byte Data_Length_8 = 0x10;
		private byte Data_Length_4 = 0x0;
		private byte Two_Display_Lines = 0x8;
		private byte One_Display_Line = 0x0;
		private byte Font_5x10 = 0x4;
		private byte Font_5x7 = 0x0;

		private int columns, rows;
		/// <summary>
		/// One LCD_Line per row holds its text, separator, scroll flag, period, position and last
		/// render time; any index of rows or more throws IndexOutOfRangeException.
		/// </summary>
		private Shared.LCD_Line[] Lines;
		private int dport, cport;
		private PPORT port;
		
		public HD44780() {
			Shared.BaseSettings bs = new Shared.BaseSettings();
			dport = bs.PPTAddress;
			// The control register is addressed two above the data register.
			cport = dport+0x2;
			columns = 16;
			rows = 2;
			// A failure to create PPORT is ignored and leaves port null, so later writes throw
			// NullReferenceException.
			try {
				port = new PPORT();
			}
			catch { }

			Lines = new Shared.LCD_Line[rows];
			for(int i=0;i<rows;i++){
				Lines[i] = new Shared.LCD_Line();
			}
		}

		/// <summary>
		/// Takes columns, rows and the data port address; unlike the default constructor, this one
		/// lets a PPORT failure propagate.
		/// </summary>
		public HD44780(byte c, byte r, int p) {
			columns = c;
			rows   = r;
			dport = p;
			cport = dport+0x2;
			port = new PPORT();

			Lines = new Shared.LCD_Line[rows];
			for(int i=0;i<rows;i++) {
				Lines[i] = new Shared.LCD_Line();
			}
		}
				
		// Exit when destroy
		~HD44780() {
			if(port == null) return; // the constructor failed before the port was made
			// Blanks the display and switches it off when the object is collected without Dispose.
			this.LoadInstruction(Clear_Display);
			this.LoadInstruction((byte)(Set_Display + Display_Off + Cursor_Off + Blink_Off));
		}

		// LCDClear : clears the display
		public void Clear() {
			this.LoadInstruction(Clear_Display);
		}

		public void Standby() {
			this.Clear();
		}

		public void Dispose() {
			Dispose(true);
			// Stops the finalizer from sending the same clear and off commands a second time.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing) {
			if(!disposed) 
			{
				// If disposing equals true, dispose all managed
				// and unmanaged resources.
				if(disposing) 
				{
					this.LoadInstruction(Clear_Display);
					this.LoadInstruction((byte)(Set_Display + Display_Off + Cursor_Off + Blink_Off));
				}
			}
			disposed = true;
		}

		#region Exposed Methods
		// GetFreq : return the scroll frequency stored 
		public long GetFreq(int index) {
			return Lines[index].freq;
		}
		
		// Init : LCD Reset code 
		public void Init() {
			// Sends 8-bit function set three times, the controller's reset-by-instruction
			// sequence; 0x38 then selects 8-bit data, two lines and the 5x7 font.
			this.LoadInstruction((byte)(Set_Function + Data_Length_8));
			this.LoadInstruction((byte)(Set_Function + Data_Length_8));
			this.LoadInstruction((byte)(Set_Function + Data_Length_8));
			this.LoadInstruction((byte)(Set_Function + Data_Length_8 + Two_Display_Lines + Font_5x7));
			this.LoadInstruction((byte)(Set_Display + Display_Off + Cursor_Off + Blink_Off)); // turns display and cursor off
			// 0x0C turns the display on with no cursor or blink, and 0x06 makes each data write
			// move the address right without shifting the display.
			this.LoadInstruction((byte)(Set_Display + Display_On + Cursor_Off + Blink_Off));
			this.LoadInstruction((byte)(Set_Entry_Mode + Increment_Address + Shift_Display_Off));
			this.LoadInstruction(Clear_Display);
			this.LoadInstruction(Return_Home);
			this.LoadInstruction(Clear_Display);
			this.LoadInstruction(Return_Home);
		}
		
		public void SetIcons(SDK.LcdIconCollection icons) {
			foreach(SDK.LcdIcon ic in icons) 
			{
				// Each icon's type number is its glyph slot, the same code RenderString sends for
				// that icon's punctuation character.
				RenderCGChar(System.Convert.ToByte(ic.IconType), ic.IconValue);
			}

			// Clear and home move the address back into display memory, so later data bytes reach
			// the screen and not character memory.
			this.LoadInstruction(Clear_Display);
			this.LoadInstruction(Return_Home);
		}

		// LCDLoadData : Load character data on display
		public void LoadData(byte Ch) {
			// Writes 0x07, the byte, 0x06, 0x07, 0x05: the byte is on the data port before enable
			// is pulsed, so the controller latches it as a character.
			port.Write(cport, (byte)(Data_Register+Port_Read+Enable_Low));
			port.Write(dport, Ch);
			port.Write(cport, (byte)(Data_Register+Port_Read+Enable_High));
			port.Write(cport, (byte)(Data_Register+Port_Read+Enable_Low));
			port.Write(cport, (byte)(Data_Register+Port_Write+Enable_Low));
		}
		// LCDLoadInstruction : Load command on display controller	
		public void LoadInstruction(byte Ins) {
			// Same strobe as LoadData with the instruction register selected: 0x03, the byte,
			// 0x02, 0x03, 0x01.
			port.Write(cport, (byte)(Ins_Register|Port_Read|Enable_Low));
			port.Write(dport, Ins);
			port.Write(cport, (byte)(Ins_Register+Port_Read+Enable_High));
			port.Write(cport, (byte)(Ins_Register+Port_Read+Enable_Low));
			port.Write(cport, (byte)(Ins_Register+Port_Write+Enable_Low));
		}
		
		// LCDRenderString : split buffer into lines
		// and take care of circular scroll
		public void Render() {
			string buf = new string('c', columns);
			
			for(byte i=0; i<rows;i++){
				if(Lines[i].lrt == 0) { 
					// The first call only records a time one period back, so the row is drawn on
					// the next call.
					Lines[i].lrt = (System.DateTime.Now.Ticks/System.TimeSpan.TicksPerMillisecond) - this.GetFreq(i);
				}
				else {
					if(((System.DateTime.Now.Ticks/System.TimeSpan.TicksPerMillisecond)-Lines[i].lrt) >= GetFreq(i)){
						// When no more than columns characters remain past pos, the window wraps
						// to 0, and the wrap copy SetString appended makes that point match the
						// window at 0. With 16 columns and a 37-character line, pos 21 gives 37-21
						// = 16, so it resets. A line no longer than the row is always reset here
						// and shown whole.
						if((Lines[i].line.Length - Lines[i].pos) <= columns) {
							// Once the shared wrap count reaches the limit, the row stops
							// scrolling and stays on its first window.
							if(currrentRepeat >= totalRepeat){
								Lines[i].scrollable = false;
							}
							Lines[i].pos = 0;
							if(Lines[i].scrollable) currrentRepeat++; // a static row repeats nothing
						}
						// A line no longer than the row is padded with spaces so that characters
						// left from earlier text are overwritten.
						if(Lines[i].line.Length > columns)
							buf = Lines[i].line.Substring(Lines[i].pos, columns);
						else {
							buf = Lines[i].line.Substring(Lines[i].pos, Lines[i].line.Length);
							buf = buf.PadRight(columns);
						}
						
						if (Lines[i].scrollable) Lines[i].pos++;
						
						this.RenderString(i, buf);
						// The time is taken after drawing, so each period counts from the end of a
						// redraw.
						Lines[i].lrt = System.DateTime.Now.Ticks/System.TimeSpan.TicksPerMillisecond;
					}
				}
			}
		}
		
		// LCDRender : display a string, truncating it
		// when string length exceeds number of columns
		public void RenderString(byte row, string buffer){
			int i = 0;
			// Writing starts at column 0 of the row; characters past columns are dropped, and a
			// shorter buffer leaves the rest of the row unchanged.
			SetPos(row, 0);
			for (; i<columns; i++) {
				if (i  < buffer.Length) {
					
					string cc = buffer[i].ToString();
					// These characters select the custom glyphs loaded by SetIcons, by sending
					// their icon codes as character bytes.
					switch(cc)
					{
						case (">"):
							this.LoadData((byte)SDK.IconType.FastForward);
							break;
						case "<":
							this.LoadData((byte)SDK.IconType.Rewind);
							break;
						case "}":
							this.LoadData((byte)SDK.IconType.SkipForward);
							break;
						case "{":
							this.LoadData((byte)SDK.IconType.SkipBack);
							break;
						case "$":
							this.LoadData((byte)SDK.IconType.Play);
							break;
						case "@":
							this.LoadData((byte)SDK.IconType.Record);
							break;
						case "|":
							this.LoadData((byte)SDK.IconType.Pause);
							break;
						case "+":
							this.LoadData((byte)SDK.IconType.Stop);
							break;
						default:
							// Only the low 8 bits of the character are sent, so the glyph shown
							// depends on the controller's character table.
							this.LoadData((byte)buffer[i]);
							break;
					}
				}
			}
		}
		
		// LCDReviseString : update line buffer
		public void ReviseString(int index, string buffer) 
		{
			int len = Lines[index].line.Length; // of a scrolling row, with its separator and wrap
				// The new text is cut to the current stored length and pos is kept, so a scrolling
				// row continues from its current offset and then gets its separator and wrap copy
				// again.
				Lines[index].line = buffer.Substring(0, System.Math.Min(len, buffer.Length));
			if(Lines[index].scrollable) 
			{
				Lines[index].line += Lines[index].sep;
				Lines[index].line += Lines[index].line.Substring(0, System.Math.Min(columns, Lines[index].line.Length));
			}
		}
		
		// LCDSetFreq : set scroll frequency
		private void SetFreq(int index, long f) {
			Lines[index].freq = f;
		}
	
		// LCDSetPos : position display cursor where we want to write a character next
		private void SetPos(byte row, byte column) {
			// Display memory rows start at 0x00, 0x40, 0x14 and 0x54, added to the 0x80
			// set-address instruction; e.g. row 1 column 3 sends 0xC3, and rows above 3 send
			// nothing.
			switch(row)
			{
				case 0:
					this.LoadInstruction((byte)(0x80 + column));
					break;
				case 1:
					this.LoadInstruction((byte)(0xC0 + column));
					break;
				case 2:
					this.LoadInstruction((byte)(0x94+column));
					break;
				case 3:
					this.LoadInstruction((byte)(0xD4+column));
					break;
			}
		}
		
		// LCDSetCGRAMPos : position LCD's character generator ram
		// for soft character setting
		private void SetCGRAMPos(byte cgchar, byte pixel) {
			// Each glyph takes 8 bytes of character memory, so glyph 2, pixel row 0 gives 0x40 +
			// 16 + 0 = 0x50.
			this.LoadInstruction((byte)(Set_CGRAM_Address+8*cgchar+pixel));

		}
		
		// LCDRenderCGChar : write a character to CGRAM with index cgchar
		// and pixel pixel definition
		private void RenderCGChar(byte cgchar, byte[] buffer) {
			int i=0;
			
			SetCGRAMPos(cgchar, 0);
			// Up to 8 pixel rows are written; a shorter buffer writes fewer, and bytes past 8 are
			// ignored.
			for (; i<8;i++) {
				if (i < buffer.Length) 
				{
					this.LoadData(buffer[i]);
				}
			}
		}
		
		// LCDSetString : LcdSmartie side calls this function to 
		// store string info to lower level library
		public void SetString(int index, string buffer, bool scroll, string sep, long rate, int repeat)
		{
			Lines[index].line = buffer;
			Lines[index].sep = sep;
			Lines[index].scrollable = scroll;
			Lines[index].freq = rate;
			Lines[index].pos  = 0;
			
			if(scroll)
			{
				// A scrolling row gets its separator and then a copy of its first columns
				// characters, e.g. 16 columns, "Hello" and " | " give "Hello | " and then "Hello |
				// Hello | ", so the window wraps with no gap.
				Lines[index].line += this.Lines[index].sep;
				Lines[index].line += Lines[index].line.Substring(0, System.Math.Min(columns, Lines[index].line.Length));
				
				// The repeat limit applies to all rows, and the count restarts whenever any row is
				// set to scroll.
				totalRepeat = repeat;
				currrentRepeat = 0;
			}
		}
		
		public int GetColumns() {
			return columns;
		}
		public int GetRows() {
			return rows;
		}
		#endregion

	}
}
