/*
 * Creates eight unnamed Win32 event handles, allocates and constructs a native observer, and hands
 * it seven of those handles so native code can signal them. The kill event is not passed to the
 * observer and is kept for StopProcessor. StartProcessor launches a worker thread running
 * ThreadJob_ProcessorEvents when not marked running. StopProcessor sets the kill event, waits 100
 * ms, and clears the running flag. Callers assign the public callback delegates, which the
 * constructor leaves null.
 */
using System;
using System.Threading;

namespace VallaTra
{
    internal partial class EventProcessor : IDisposable
    {
        /// <summary>
        /// There is one public delegate per observer event; each stays null until a caller assigns
        /// it.
        /// </summary>
        public CallbackNetworkOutage m_delegateCallbackNetworkOutage = null;
        public CallbackTriggerEvent m_delegateCallbackTriggerEvent = null;
        public CallbackBlankingEvent m_delegateCallbackBlankingEvent = null;
        public CallbackWorkstationState m_delegateCallbackWorkstationState = null;
        public CallbackScreenServerState m_delegateCallbackScreenServerState = null;
        public CallbackLiveReqState m_delegateCallbackLiveReqState = null;
        public CallbackLiveData m_delegateCallbackLiveData = null;

        /// <summary>
        /// Stays null if the raw allocation in the constructor returned null.
        /// </summary>
        public unsafe EventObserver* m_pEventObserver = null;

        /// <summary>
        /// Checked by StartProcessor and StopProcessor; StopProcessor clears it unconditionally.
        /// </summary>
        private bool m_isRunning;
        /// <summary>
        /// Every handle field starts null so CloseHandleEx can skip any that were never created.
        /// </summary>
        private unsafe void* m_hKillProcessorEvent;
        private unsafe void* m_hNetworkOutageEvent;
        private unsafe void* m_hWorkstationTriggerEvent;
        private unsafe void* m_hWorkstationBlankingEvent;
        private unsafe void* m_hWorkstationStateEvent;
        private unsafe void* m_hScreenServerStateEvent;
        private unsafe void* m_hWorkstationLiveReqEvent;
        private unsafe void* m_hWorkstationLiveData;

        public unsafe EventProcessor()
        {
            m_isRunning = false;

            m_hKillProcessorEvent = null;
            m_hNetworkOutageEvent = null;
            m_hWorkstationTriggerEvent = null;
            m_hWorkstationBlankingEvent = null;
            m_hWorkstationStateEvent = null;
            m_hScreenServerStateEvent = null;
            m_hWorkstationLiveReqEvent = null;
            m_hWorkstationLiveData = null;

            // The arguments request default security, auto-reset (0), initially nonsignaled (0)
            // and no name.
            m_hKillProcessorEvent = Module1.CreateEventW(null, 0, 0, null);
            m_hNetworkOutageEvent = Module1.CreateEventW(null, 0, 0, null);
            m_hWorkstationTriggerEvent = Module1.CreateEventW(null, 0, 0, null);
            m_hWorkstationBlankingEvent = Module1.CreateEventW(null, 0, 0, null);
            m_hWorkstationStateEvent = Module1.CreateEventW(null, 0, 0, null);
            m_hScreenServerStateEvent = Module1.CreateEventW(null, 0, 0, null);
            m_hWorkstationLiveReqEvent = Module1.CreateEventW(null, 0, 0, null);
            m_hWorkstationLiveData = Module1.CreateEventW(null, 0, 0, null);

            EventObserver* pObserver = null;
            bool success = false;
            EventObserver* pTemp = null;
            try
            {
                // Raw memory is constructed in place only when the allocation is non-null;
                // otherwise the observer pointer is left null.
                pTemp = (EventObserver*)Module1.@new(0x1C8u);
                if (pTemp != null)
                {
                    pObserver = Module1.ConstructEventObserver(pTemp);
                }
                else
                {
                    pObserver = null;
                }
                // Reached only if construction did not throw; otherwise the finally block frees
                // the raw block using the same size it was allocated with.
                success = true;
            }
            finally
            {
                if (!success)
                {
                    Module1.delete(pTemp, 0x1C8u);
                }
                else
                {
                    // The pointer is published to the field only after construction succeeds.
                    m_pEventObserver = pObserver;
                }
            }

            // Handles go in a fixed positional order; swapping two would make the observer signal
            // the wrong event.
            Module1.InitEventObserver(m_pEventObserver,
                              m_hNetworkOutageEvent,
                              m_hWorkstationTriggerEvent,
                              m_hWorkstationBlankingEvent,
                              m_hWorkstationStateEvent,
                              m_hScreenServerStateEvent,
                              m_hWorkstationLiveReqEvent,
                              m_hWorkstationLiveData);

            m_delegateCallbackNetworkOutage = null;
            m_delegateCallbackTriggerEvent = null;
            m_delegateCallbackBlankingEvent = null;
            m_delegateCallbackWorkstationState = null;
            m_delegateCallbackScreenServerState = null;
            m_delegateCallbackLiveReqState = null;
            m_delegateCallbackLiveData = null;

            // Keeps this object reachable until the native setup above has finished.
            GC.KeepAlive(this);
        }

        public void StartProcessor()
        {
            if (!m_isRunning)
            {
                // Each call creates a new foreground thread, which keeps the process alive until
                // it returns.
                Thread thread = new Thread(ThreadJob_ProcessorEvents);
                thread.Start();
            }
        }

        public unsafe void StopProcessor()
        {
            if (m_isRunning)
            {
                // Signals the kill event, then sleeps 100 ms to give the worker time to react; it
                // does not join the thread.
                Module1.SetEvent(m_hKillProcessorEvent);
                Module1.Sleep(100u);
            }

            m_isRunning = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Null handles are skipped, so calling this on a handle that was never created is
        /// harmless.
        /// </summary>
        private unsafe void CloseHandleEx(void* h)
        {
            if (h != null)
            {
                Module1.CloseHandle(h);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True releases only managed resources; false releases only native ones.
        /// </summary>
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
            // Suppresses finalization because disposal has already run.
            GC.SuppressFinalize(this);
        }
    } // class EventProcessor
} // namespace VallaTra
