/*
 * Holds a native client id pointer, a token and a thread id for derived classes, and routes
 * disposal through Dispose(bool): true releases managed resources, false releases native ones.
 */
using System;

namespace VallaTra
{
    public partial class SdkBase : IDisposable
    {
        protected unsafe ClientId* m_pstSdkClientId = null;
        protected uint m_dwToken = 0;
        protected uint m_ThreadID = 0;

        protected virtual void Dispose(bool A_0)
        {
            if (A_0)
            {
                ReleaseManagedResources();
            }
            else
            {
                ReleaseNativeResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    } // class SdkBase
} // namespace VallaTra
