namespace TaltaTec
{
    using System;
    using System.Threading;

    /// <summary>
    /// A device that one thread at a time may use: the lock is re-entrant for the thread that holds
    /// it and must be released by that thread, once per successful acquire.
    /// </summary>
    public abstract class LockableDevice
    {
        /// <summary>The wait of <see cref="AcquireLockWithTimeout"/> when no timeout is given.</summary>
        public const double DefaultLockTimeout = 5000;

        private readonly object deviceLock = new object();

        /// <summary>Whoever took the lock last (for the trace; may be null).</summary>
        private object lockOwner;

        /// <summary>Waits as long as it takes for the lock; returns true.</summary>
        public bool AcquireLock(object owner)
        {
            Monitor.Enter(this.deviceLock);
            this.lockOwner = owner;
            return true;
        }

        /// <summary>Returns whether the lock was taken within the timeout (0 = don't wait).</summary>
        public bool AcquireLockWithTimeout(double timeoutInMilliseconds = DefaultLockTimeout, object owner = null)
        {
            if (!Monitor.TryEnter(this.deviceLock, TimeSpan.FromMilliseconds(timeoutInMilliseconds)))
            {
                TaltaTecTrace.TraceDebug("AcquireLockWithTimeout: {0} is held by {1}", this, this.lockOwner);
                return false;
            }

            this.lockOwner = owner;
            return true;
        }

        public void ReleaseLock()
        {
            Monitor.Exit(this.deviceLock);
        }
    }

    /// <summary>
    /// Something the discovery found: a transport (port) or an instrument behind it.
    /// </summary>
    public abstract class DiscoveredDevice : LockableDevice
    {
        protected DiscoveredDevice()
        {
            this.NewSinceLastScan = true;
        }

        /// <summary>Gets the name shown to the user.</summary>
        public virtual string Name
        {
            get { return this.ToString(); }
        }

        /// <summary>Gets or sets a value indicating whether the last scan found this device anew.</summary>
        public bool NewSinceLastScan { get; set; }
    }
}
