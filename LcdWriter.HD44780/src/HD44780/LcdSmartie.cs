/*
 * Drives a display through a Shared.Smartie wrapper over a DLL whose path, start string,
 * brightness and contrast come from the base settings; the constructor throws
 * FileNotFoundException when that file is absent. Calls on the wrapper are serialized by lsLock.
 * Init sets isInitialized from the wrapper, and Standby and Dispose clear and shut down the
 * display only after it succeeded.
 */
namespace LcdWriter.HD44780
{
	public class LcdSmartie : Shared.BaseWriter
	{
		bool _disposed = false;
		bool isInitialized = false;
		string _start = string.Empty;
		object lsLock = new object();
		object iconLock = new object();
		SDK.LcdIcon currentIcon = null;
		byte iconPosition = 1;
		/// <summary>
		/// Icon types are shifted up by this amount before use as custom character numbers.
		/// </summary>
		int offset = 1;
		Shared.Smartie _display;
		byte _brightness = 50;
		byte _contrast = 50;

		public LcdSmartie():base()
		{
			if(System.IO.File.Exists(bs.LcdSmartieDll))
			{
				_start = bs.LcdSmartieInit;
				_brightness = System.Convert.ToByte(bs.LSBrightness);
				_contrast = System.Convert.ToByte(bs.LSContrast);
				_display = new Shared.Smartie(bs.LcdSmartieDll);
			}
			else
				throw new System.IO.FileNotFoundException(bs.LcdSmartieDll);
		}

		public override void Clear() 
		{
			// Blanks the screen by writing a row of spaces, columns wide, to every row.
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for(int i = 0; i < this.columns; i++) 
			{
				result.Append(" ");
			}
			for(int i = 0; i < this.rows; i++) 
			{
				this.RenderString((byte)i, result.ToString());
			}
		}

		public override void Init() 
		{
			lock(lsLock)
			{
				_display.Initialize((byte)this.columns, (byte)this.rows, _start, out isInitialized);
				_display.SetBacklight(true);
				_display.SetBrightness(_brightness);
				_display.SetContrast(_contrast);
			}
		}

		protected override void SetIcon(SDK.LcdIcon icon) 
		{
			byte c;
			lock(lsLock) 
			{
				// The shifted number is mapped by the wrapper to the index it stores the glyph
				// under.
				c = System.Convert.ToByte(icon.IconType + offset);
				c = _display.CustomCharIndex(c);
				_display.CustomChar(c, icon.IconValue);
			}
		}

		public override void Standby() 
		{
			if(isInitialized)
			{
				this.Clear();
				lock(this.lsLock)
				{
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(!_disposed) 
			{
				// If disposing equals true, dispose all managed
				// and unmanaged resources.
				if(disposing) 
				{
					// Only an initialized display is blanked, has its backlight turned off and is
					// closed with Done before the wrapper is disposed.
					if(this.isInitialized)
					{
						this.Clear();
						lock(this.lsLock)
						{
							if(_display != null)
							{
								_display.SetBacklight(false);
								_display.Done();
								_display.Dispose();
							}
						}
					}
					else if(_display != null)
					{
						_display.Dispose();
					}
				}
				_disposed = true;
			}
		}

		protected override void SetRow(byte y) 
		{
			lock(lsLock) 
			{
				// Moves to column 1 of row y+1, so row 0 is sent as row 1.
				_display.SetPosition(1, (byte)System.Math.Abs(y+1));
			}
		}

		protected override void WriteCustomChar(SDK.IconType icon) 
		{
			// the same custom character SetIcon loaded the icon into
			this.WriteCustomChar(System.Convert.ToByte(icon + offset));
		}

		private void WriteCustomChar(byte icon) 
		{
			icon = _display.CustomCharIndex(icon);
			lock(lsLock) 
			{
				_display.Write(icon);
			}
		}

		protected override void WriteText(string buff) 
		{
			lock(this.lsLock) 
			{
				_display.Write(buff);
			}
		}
	}
}
