/*
 * Declares the delegates and event-argument types through which AsyncProcess reports output lines
 * while a child runs and the final result or error when it ends.
 */
using System;

namespace LcdWriter.Shared
{
    /// <summary>
    /// Represents the method that will handle an event raised by a process when completed.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="AProcessCompletedEventArgs"/> that containg the event data.</param>
    public delegate void AProcessCompletedEventHandler(object sender, AProcessCompletedEventArgs e);

    /// <summary>
    /// Represents the method that will handle an event raised by a process during progress.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="AProgressChangedEventArgs"/> that containg the event data.</param>
    public delegate void AProgressChangedEventHandler(object sender, AProgressChangedEventArgs e);

    /// <summary>
    /// Provides data for the progress changed event.
    /// </summary>
    public class AProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The status message.
        /// </summary>
        public readonly string Status;

        /// <summary>
        /// Status holds one output line from the child, without its line break.
        /// </summary>
        public AProgressChangedEventArgs(string Status)
        {
            this.Status = Status;
        }
    }

    /// <summary>
    /// Provides data for the process completed event.
    /// </summary>
    public class AProcessCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Result from a completed process, if the operation completed successful.
        /// </summary>
        public readonly object Result;

        /// <summary>
        /// Error if an exception occurred.
        /// </summary>
        public readonly Exception Error;

        /// <summary>
        /// From AsyncProcess, Error is null on success with Result holding the remaining output; on
        /// failure Result is null for a read error or the string "Error in Shell" otherwise.
        /// </summary>
        public AProcessCompletedEventArgs(Exception error, object result)
        {
            Error = error;
            Result = result;
        }
    }
}
