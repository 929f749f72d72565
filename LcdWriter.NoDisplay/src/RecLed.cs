/*
 * Uses the writer hooks only to drive a recording LED through every WMI ACPI platform instance.
 * Each text write turns the LED on while RecordingCounter.Current is above zero and off otherwise,
 * and Clear and Init force it off.
 */
using System;
using LcdWriter.Shared;
using ROOT.WMI;
using LcdWriter.SDK;
namespace LcdWriter.NoDisplay
{
	internal class RecLed : BaseWriter, IDisposable
	{
		private object _objLock = new object();
		private bool _disposed;
		private bool _recLedOn;
		public RecLed()
		{
		}
		private void SetLedState(bool state, bool force)
		{
			try
			{
				lock(this._objLock)
				{
					// Skips WMI calls when the state is unchanged, unless forced. _recLedOn is
					// updated only after every instance has been set, so a failure leaves it
					// unchanged and the next call tries again.
					if(state != this._recLedOn || force)
					{
						foreach(WMIAcpiPlatform platform in WMIAcpiPlatform.GetInstances())
						{
							// Convert.ToUInt32 of a bool gives 1 for on and 0 for off.
							platform.SetLEDState(System.Convert.ToUInt32(state));
						}
						this._recLedOn = state;
					}
				}
			}
			catch(Exception ex)
			{
				FileLogger.Log(FileLoggerLevel.Error, "Error Setting REC_LED state: {0}", ex.Message);
			}
		}
		protected override void Dispose(bool disposing)
		{
			if(!this._disposed)
			{
				this._disposed = true;
			}
		}
		protected override void SetRow(byte y)
		{
		}
		protected override void WriteCustomChar(IconType icon)
		{
		}
		protected override void WriteText(string text)
		{
			if(RecordingCounter.Current > 0)
			{
				this.SetLedState(true, false);
				return;
			}
			this.SetLedState(false, false);
		}
		protected override void SetIcon(LcdIcon icon)
		{
		}
		public override void Clear()
		{
			this.SetLedState(false, true);
		}
		public override void Init()
		{
			this.SetLedState(false, true);
		}
	}
}
