/*
 * Provides a disposable base class whose Destroy calls Module1.WSACleanup once per instance, using
 * a flag.
 */
using System;
using System.Runtime.InteropServices;


namespace ConfiguratorAdaptor
{
    public class AdaptorBase : IDisposable
    {
        protected bool _isDestroyed = false;

        private void fdu()
        { }

        public virtual void Destroy()
        {
            // The flag turns every Destroy call after the first into a no-op, so cleanup runs only
            // once.
            if (!_isDestroyed)
            {
                Module1.WSACleanup();
                _isDestroyed = true;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


    }



}
