/*
 * Implements the BaseWriter hooks by logging each call as one line in a new GUID-named text file
 * under BaseSettings.DataPath, so display output can be read back instead of shown. Every line is
 * flushed as soon as it is written.
 */
using System;
using LcdWriter.Shared;
using LcdWriter.SDK;
using System.IO;
namespace LcdWriter.NoDisplay
{
	public class FileBased : BaseWriter, IDisposable
	{
		private StreamWriter sw;
		private bool _disposed;
		public FileBased()
		{
			this.sw = new StreamWriter(System.IO.Path.Combine(BaseSettings.DataPath, string.Format("{0}.txt", Guid.NewGuid().ToString())), false);
		}
		private void WriteLog(string Text)
		{
			this.WriteLog("{0}", Text);
		}
		private void WriteLog(string Format, params object[] arg)
		{
			try
			{
				this.sw.WriteLine(Format, arg);
				this.sw.Flush();
			}
			catch(Exception ex)
			{
				this.sw.WriteLine(ex.ToString());
				this.sw.Flush();
			}
		}
		/// <summary>
		/// Closes the file whether or not disposing is true; _disposed makes later calls no-ops.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(!this._disposed)
			{
				if(this.sw != null)
				{
					this.sw.Flush();
					this.sw.Close();
				}
				this._disposed = true;
			}
		}
		protected override void SetRow(byte y)
		{
			this.WriteLog("SetRow: {0}", y);
		}
		protected override void WriteCustomChar(IconType icon)
		{
			this.WriteLog("WriteCustomChar: {0}", icon);
		}
		/// <summary>
		/// Text is logged as is, without the label the other hooks add.
		/// </summary>
		protected override void WriteText(string text)
		{
			this.WriteLog(text);
		}
		protected override void SetIcon(LcdIcon icon)
		{
			this.WriteLog("SetIcon: {0}", icon);
		}
		public override void Clear()
		{
			this.WriteLog("Clear");
		}
		public override void Init()
		{
			this.WriteLog("Init");
		}
	}
}
