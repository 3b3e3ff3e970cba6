using System;

namespace PowerSuite.Infrastructure.Interface
{
    /// <summary>
    /// Event arguments that carry one value, such as the path that a later launch forwards.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        /// <summary>
        /// Creates the arguments with their value.
        /// </summary>
        public EventArgs(T data)
        {
            Data = data;
        }

        /// <summary>
        /// The value carried.
        /// </summary>
        public T Data { get; }
    }
}
