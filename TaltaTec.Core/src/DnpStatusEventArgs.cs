namespace TaltaTec
{
    using System;

    using DALLEVIK.SCL.DNP;

    /// <summary>
    ///     Event Arguments container for status updates
    /// </summary>
    public class DnpStatusEventArgs : EventArgs
    {
        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="T:TaltaTec.DnpStatusEventArgs"/> class.</summary>
        /// <param name="status">The status.</param>
        public DnpStatusEventArgs(DNPChannel.RESPONSE_STATUS status)
        {
            // The status is fixed at construction and only readable afterwards, so every handler
            // of one event sees the same value.
            this.Status = status;
        }

        #endregion

        #region Public Properties

        /// <summary>Gets the status.</summary>
        public DNPChannel.RESPONSE_STATUS Status { get; private set; }

        #endregion
    }
}
