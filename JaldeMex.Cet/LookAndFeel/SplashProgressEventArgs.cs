using System;

namespace JaldeMex.Cet.LookAndFeel
{
    /// <summary>
    /// The progress that the splash screen shows while the program starts.
    /// </summary>
    public class SplashProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments with the message, the progress and the flag that the sender passes.
        /// </summary>
        public SplashProgressEventArgs(string message, int progress, bool flag)
        {
            Message = message;
            Progress = progress;
            Flag = flag;
        }

        /// <summary>
        /// The text to show.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// The progress made.
        /// </summary>
        public int Progress { get; }

        /// <summary>
        /// The flag that the sender passes with the progress.
        /// </summary>
        public bool Flag { get; }
    }
}
