/*
 * Receives the front-panel display through a write-only property.
 */
namespace LcdWriter.SDK
{
    public interface IAlternateStateProvider
    {
        IFrontPanelDisplay FrontPanel { set; }
    }
}
