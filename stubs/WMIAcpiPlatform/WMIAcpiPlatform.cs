/*
 * Stand-in for ROOT.WMI.WMIAcpiPlatform, the WMI class of the platform's ACPI device that drives the
 * front-panel REC LED (a device this machine lacks). There is one platform instance; SetLEDState
 * keeps the state it is given and writes it, 1 for on and 0 for off, to the file named by
 * LedStateFile so that another process can read the LED back.
 */
using System;
using System.IO;

namespace ROOT.WMI
{
    public class WMIAcpiPlatform
    {
        public static readonly string LedStateFile = Path.Combine(Path.GetTempPath(), "WMIAcpiPlatform.led");

        private static readonly WMIAcpiPlatform platform = new WMIAcpiPlatform();

        public static uint LedState { get; private set; }

        public static WMIAcpiPlatform[] GetInstances()
        {
            return new WMIAcpiPlatform[] { platform };
        }

        public void SetLEDState(uint state)
        {
            LedState = state;
            File.WriteAllText(LedStateFile, state.ToString());
        }
    }
}
