/*
 * Base for one DNP file transfer, tracking its local file, its final status and whether it has
 * finished. Status starts as INTERMEDIATE. TransferComplete records the final status, logs it by
 * severity, raises Complete and then sets Done. Close forces a CANCELED completion while Done is
 * still false. Complete handlers are added and removed with compare-and-swap, so subscriptions
 * from several threads do not overwrite each other.
 */
namespace TaltaTec
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Threading;
    using JetBrains.Annotations;
    using TaltaTec.Common;
    using DALLEVIK.SCL;
    using DALLEVIK.SCL.DNP;
    using DALLEVIK.SCL.DNP.Master;

    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification="Reviewed. Suppression is OK here.")]
    public abstract class DnpFile
    {
        /// <summary>
        /// Volatile, so Done set by the completing thread is seen by other threads polling it.
        /// </summary>
        private volatile bool done;
        private EventHandler complete;

        /// <summary>
        /// Initializes a new instance of the <see cref="DnpFile"/> class.
        /// </summary>
        /// <param name="localFileName">Name of the local file.</param>
        protected DnpFile([CanBeNull] string localFileName = null)
        {
            // With no name given, Path.GetTempFileName creates an empty temporary file on disk,
            // and that path is used.
            this.LocalFileName = string.IsNullOrEmpty(localFileName)
                ? Path.GetTempFileName() : localFileName;
            this.FinalStatus = DNPChannel.RESPONSE_STATUS.INTERMEDIATE;
        }

        public event EventHandler Complete
        {
            [UsedImplicitly]
            add
            {
                EventHandler handler = this.complete, intersectionHandler;
                do
                {
                    intersectionHandler = handler;
                    // CompareExchange stores the combined delegate only if the field still holds
                    // the one read. If another thread changed it in between, the loop retries with
                    // the newer value.
                    handler = Interlocked.CompareExchange(ref this.complete, (EventHandler)Delegate.Combine(intersectionHandler, value), intersectionHandler);
                }
                while (handler != intersectionHandler);
            }

            [UsedImplicitly]
            remove
            {
                EventHandler handler = this.complete, intersectionHandler;
                do
                {
                    intersectionHandler = handler;
                    handler = Interlocked.CompareExchange(ref this.complete, (EventHandler)Delegate.Remove(intersectionHandler, value), intersectionHandler);
                }
                while (handler != intersectionHandler);
            }
        }

        public bool Done
        {
            get
            {
                return done;
            }

            private set
            {
                done = value;
            }
        }

        public DNPChannel.RESPONSE_STATUS FinalStatus { get; private set; }

        public string LocalFileName { get; private set; }

        public void Close()
        {
            if (!this.Done)
            {
                this.TransferComplete(DNPChannel.RESPONSE_STATUS.CANCELED);
            }
        }

        /// <summary>
        /// Each call raises Complete, so a second call notifies handlers again. Only Close checks
        /// Done first.
        /// </summary>
        public virtual void TransferComplete(DNPChannel.RESPONSE_STATUS status)
        {
            TaltaTecTrace.TraceEnterFunction(string.Format("DnpFile:TransferComplete(status={0})", status));

            this.FinalStatus = status;
            if (status == DNPChannel.RESPONSE_STATUS.CANCELED)
            {
                TaltaTecTrace.TraceWarning(
                    string.Format("DNP transfer canceled", status));
            }
            else if (status != DNPChannel.RESPONSE_STATUS.SUCCESS)
            {
                TaltaTecTrace.TraceError(string.Format("DNP transfer error = {0}", status));
            }
            else
            {
                TaltaTecTrace.TraceDebug("DNP transfer done");
            }

            // raise event...
            if (this.complete != null)
            {
                // Done becomes true only after the handlers return, so during the event Done still
                // reads false.
                this.complete(
                    this,
                    new DnpStatusEventArgs(status));
            }

            this.Done = true;
        }
    }
}
