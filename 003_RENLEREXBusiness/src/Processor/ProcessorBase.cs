/*
 * Shared base for background processors. It holds the flags a running task and its controller use
 * to signal each other, plus the two callbacks through which a task reports progress and
 * completion. StopTask and StopProcessor only raise request flags under m_lock and leave the
 * worker to notice them. StartProcessor is a virtual hook for subclasses to start their work. Each
 * callback holder stores one delegate, and a new registration replaces the previous one.
 */
using System;
using System.Threading;
using System.Reflection;


namespace RENLEREX.Business.Processor
{
    public class ProcessorBase
    {
        protected Common.Log Log = Common.Log.Instance;

        protected readonly Object m_lock = new Object();

        // global control switches
        protected bool _processorIsRunning = false;
        /// <summary>
        /// This class only reads _processorIsRunning and _taskIsExecuting; it writes the two stop
        /// requests and _triggerExecution for the worker to act on.
        /// </summary>
        protected bool _taskIsExecuting = false;
        protected bool _requestStopProcessor = false;
        protected bool _requestStopTask = false;
        protected bool _triggerExecution = false;


        // called to forcibly execute now
        public void TriggerExecution()
        {
            // Ignored while the processor is not running, so a trigger made before start is lost.
            if(_processorIsRunning)
                _triggerExecution = true;
        }

        #region Callback functions

        public delegate void Delegate_NotifyTaskDone(bool isError, string message);
        public delegate void Delegate_UpdateProgress(bool isProcessing, int progressPercentage);

        protected Delegate_UpdateProgress m_delegateUpdateProgress = null;
        protected Delegate_NotifyTaskDone m_delegateNotifyTaskDone = null;

        public void RegisterCallback_UpdateProgress(Delegate_UpdateProgress delegate_)
        {
            m_delegateUpdateProgress = delegate_;
        }

        public void RegisterCallback_NotifyTaskDone(Delegate_NotifyTaskDone delegate_)
        {
            m_delegateNotifyTaskDone = delegate_;
        }

        #endregion


        #region Thread functions

        public void StopTask() { StopTask(false); }

        /// <summary>
        /// called to stop an ongoing task execution
        /// </summary>
        /// <param name="bWaitUntilStopped"></param>
        public void StopTask(bool bWaitUntilStopped)
        {
            lock (m_lock){_requestStopTask = true;}

            if (bWaitUntilStopped)
            {
                // When waiting, polls _taskIsExecuting every 500 ms for at most 10 rounds, about 5
                // seconds, then returns whether or not the task has stopped.
                int loops = 0;
                int maxLoops = 10;
                while (_taskIsExecuting && loops++ < maxLoops) Thread.Sleep(500);
            }
        }


        /// <summary>
        /// Initialize processor including starting worker threads and startup validation etc.
        /// </summary>
        public virtual void StartProcessor()
        {
        }
        public void StopProcessor()
        {
            lock (m_lock)
            {
                // Stopping the processor also asks the current task to stop.
                _requestStopTask = _requestStopProcessor = true;
            }
        }


        /// <summary>
        /// Notify current operation has been completed by all worker threads or some other causes.
        /// </summary>
        protected void ThreadMethod_NotifyTaskCompleted(bool isError, string message, Exception exception)
        {
            string method = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;
            if (exception != null)
            {
                Log.Exception(exception, method);
            }

            if (m_delegateNotifyTaskDone != null)
            {
                // EndInvoke right after BeginInvoke blocks until the callback finishes. Any
                // exception the callback threw comes out there and is logged instead of reaching
                // the caller.
                IAsyncResult ayncResults = m_delegateNotifyTaskDone.BeginInvoke(isError, message, null, null);
                try { m_delegateNotifyTaskDone.EndInvoke(ayncResults); }
                catch (Exception e) { Log.Exception(e, method); }
            }
        }


        /// <summary>
        /// Notify UI the progress of some activities, need to synchronize data before use.
        /// </summary>
        protected void ThreadMethod_UpdateProgress(int progressPercentage)
        {
            string method = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;
            if (m_delegateUpdateProgress != null)
            {
                // The isProcessing argument is always true here.
                IAsyncResult ayncResults = m_delegateUpdateProgress.BeginInvoke(true, progressPercentage, null, null);
                try { m_delegateUpdateProgress.EndInvoke(ayncResults); }
                catch (Exception e) { Log.Exception(e, method); }
            }
        }

        #endregion
    }
}
