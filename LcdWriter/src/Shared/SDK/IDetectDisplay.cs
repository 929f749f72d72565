/*
 * Implemented by a display writer that can search the serial ports for its display: GetDisplayType
 * names the kind of display, and DetectDisplay returns the port it was found on, an empty string
 * when no port answers, or the first error met.
 */
namespace LcdWriter.Shared.SDK
{
    public enum DisplayType
    {
        USBCOMPort,
        Fake320B
    }

    public interface IDetectDisplay
    {
        DisplayType GetDisplayType();

        string DetectDisplay();
    }
}
