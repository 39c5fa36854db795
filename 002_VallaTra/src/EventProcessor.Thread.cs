/*
 * Runs the processor's event loop and releases its native resources. ThreadJob_ProcessorEvents
 * blocks on eight native event handles and hands each signalled one to its callback delegate. It
 * stops when the kill event fires or the wait returns anything outside 1 to 7.
 * ReleaseNativeResources calls StopProcessor first, then closes the handles and frees the event
 * observer.
 */
namespace VallaTra
{
    internal partial class EventProcessor
    {
        private unsafe void ThreadJob_ProcessorEvents()
        {
            m_isRunning = true;

            // The kill event comes first, so a wait result of 0 ends the job; the other results
            // are the index of the signalled event.
            void** handles = stackalloc void*[8];
            handles[0] = m_hKillProcessorEvent;
            handles[1] = m_hNetworkOutageEvent;
            handles[2] = m_hWorkstationTriggerEvent;
            handles[3] = m_hWorkstationBlankingEvent;
            handles[4] = m_hWorkstationStateEvent;
            handles[5] = m_hScreenServerStateEvent;
            handles[6] = m_hWorkstationLiveReqEvent;
            handles[7] = m_hWorkstationLiveData;

            while (true)
            {
                // The third argument 0 waits for any one handle rather than all of them, and
                // 0xFFFFFFFF waits without a timeout.
                uint index = Module1.WaitForMultipleObjects(8u, handles, 0, 0xFFFFFFFFu);
                // Results above 7 include a failed or abandoned wait, so these also end the loop
                // instead of being dispatched.
                if (index == 0 || index > 7)
                {
                    break;
                }
                switch (index)
                {
                    // Callbacks run on this loop's thread. A delegate that is null simply drops
                    // its event.
                    case 1: m_delegateCallbackNetworkOutage?.Invoke(); break;
                    case 2: m_delegateCallbackTriggerEvent?.Invoke(); break;
                    case 3: m_delegateCallbackBlankingEvent?.Invoke(); break;
                    case 4: m_delegateCallbackWorkstationState?.Invoke(); break;
                    case 5: m_delegateCallbackScreenServerState?.Invoke(); break;
                    case 6: m_delegateCallbackLiveReqState?.Invoke(); break;
                    case 7: m_delegateCallbackLiveData?.Invoke(); break;
                }
            }
        }

        private void ReleaseManagedResources()
        {
            ReleaseNativeResources();
        }

        private unsafe void ReleaseNativeResources()
        {
            // The handles are closed only after StopProcessor, because the loop above waits on
            // them.
            StopProcessor();

            CloseHandleEx(m_hKillProcessorEvent);
            CloseHandleEx(m_hNetworkOutageEvent);
            CloseHandleEx(m_hWorkstationTriggerEvent);
            CloseHandleEx(m_hWorkstationBlankingEvent);
            CloseHandleEx(m_hWorkstationStateEvent);
            CloseHandleEx(m_hScreenServerStateEvent);
            CloseHandleEx(m_hWorkstationLiveReqEvent);
            CloseHandleEx(m_hWorkstationLiveData);
            m_hKillProcessorEvent = m_hNetworkOutageEvent = m_hWorkstationTriggerEvent = m_hWorkstationBlankingEvent = null;
            m_hWorkstationStateEvent = m_hScreenServerStateEvent = m_hWorkstationLiveReqEvent = m_hWorkstationLiveData = null;

            // The null check and the reset mean a repeated release does not delete the observer
            // twice.
            if (m_pEventObserver != null)
            {
                Module1.delete(m_pEventObserver, 0x1C8u);
                m_pEventObserver = null;
            }
        }
    }
}
