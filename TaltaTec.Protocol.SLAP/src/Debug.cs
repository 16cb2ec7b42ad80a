/*
 * Wraps an inner implementation object created at construction and releases it when this wrapper
 * is disposed, but only if that object's runtime type implements IDisposable.
 */
using System;
using System.Diagnostics;

namespace TaltaTec.Protocol.SLAP
{
    public class Debug : IDisposable
    {
        private TaltaTec.Protocol.SLAP.Imp.Debug _debug;

        public Debug()
        {
            _debug = new TaltaTec.Protocol.SLAP.Imp.Debug();
        }
        private void DisposeImplementation()
        {
            // The as-cast yields null for a non-disposable inner type, so disposal is skipped
            // rather than throwing.
            IDisposable disposable = this._debug as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            // Passing false leaves the inner object alone.
            if (disposing)
            {
                this.DisposeImplementation();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
