// Stand-in for the Composite UI Application Block's utility types, which no package registry
// serves: only what this program calls.
using System;

namespace Microsoft.Practices.CompositeUI.Utility
{
    /// <summary>
    /// Event arguments that carry one value.
    /// </summary>
    public class DataEventArgs<TData> : EventArgs
    {
        /// <summary>
        /// Creates the arguments with their value.
        /// </summary>
        public DataEventArgs(TData data)
        {
            Data = data;
        }

        /// <summary>
        /// The value carried.
        /// </summary>
        public TData Data { get; }
    }
}
