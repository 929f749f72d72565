/*
 * Defines what a display driver provides: clearing, initializing, setting and rendering text rows,
 * updating icons, reporting its size and entering standby; it is IDisposable so its resources can
 * be released.
 */
using System;

namespace LcdWriter.SDK
{
    public interface ILcdWriter : IDisposable
    {
        /// <summary>
        /// Clear display.
        /// </summary>
        void Clear();

        /// <summary>
        /// Init the display.
        /// </summary>
        void Init();

        /// <summary>
        /// Render the display strings.
        /// </summary>
        void Render();

        /// <summary>
        /// Renders a row of text.
        /// </summary>
        /// <param name="row">The row to update (0 is top).</param>
        /// <param name="buffer">The text to be rendered.</param>
        void RenderString(byte row, string buffer);

        /// <summary>
        /// Addresses text by an int index, whereas RenderString takes a byte row.
        /// </summary>
        void ReviseString(int index, string buffer);

        /// <summary>
        /// Unlike ReviseString, also takes scrolling options: a flag, a separator string, a long
        /// rate and a repeat count.
        /// </summary>
        void SetString(int index, string buffer, bool scroll, string sep, long rate, int repeat);

        /// <summary>
        /// Update the icon states.
        /// </summary>
        void SetIcons(LcdIconCollection icons);

        /// <summary>
        /// Columns on the display.
        /// </summary>
        int GetColumns();

        /// <summary>
        /// Rows on the display.
        /// </summary>
        int GetRows();

        /// <summary>
        /// Set the display to standby mode.
        /// </summary>
        void Standby();
    }
}
