/*
 * Releases the SDK client. Both release paths end in SdkShutdown with the stored id and token, and
 * then clear both fields, so a repeated release does nothing.
 */
namespace VallaTra
{
    public partial class SdkBase
    {
        protected void ReleaseManagedResources()
        {
            ReleaseNativeResources();
        }

        /// <summary>
        /// Ends the SDK client, where one is started.
        /// </summary>
        protected unsafe void ReleaseNativeResources()
        {
            if (m_pstSdkClientId != null)
            {
                Module1.SdkShutdown(m_pstSdkClientId, m_dwToken);
                m_pstSdkClientId = null;
                m_dwToken = 0;
            }
        }
    }
}
