using System;
using System.Threading;

namespace Renmera.Common
{
    /// <summary>
    /// A background worker. The constructor starts a thread with the given name that waits
    /// firstDelayMilliseconds, then runs EventWork and waits PassWaitTimeMilliseconds between
    /// passes until Close is asked. Close only signals, so EventWork may call it itself; the waits
    /// end at once when it is called. An exception from EventWork is logged and the loop goes on.
    /// </summary>
    public abstract class EventWorkThreadBase
    {
        private readonly ManualResetEvent _closeEvent = new ManualResetEvent(false);
        private readonly string _name;
        private readonly int _firstDelayMilliseconds;
        private volatile int _passWaitTimeMilliseconds;
        private volatile bool _closeRequested;
        private volatile bool _closed;

        protected EventWorkThreadBase(string name, int firstDelayMilliseconds, int passWaitMilliseconds)
        {
            _name = name;
            _firstDelayMilliseconds = firstDelayMilliseconds;
            _passWaitTimeMilliseconds = passWaitMilliseconds;
            Thread thread = new Thread(Run);
            thread.Name = name;
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The wait between passes.
        /// </summary>
        public int PassWaitTimeMilliseconds
        {
            get { return _passWaitTimeMilliseconds; }
            set { _passWaitTimeMilliseconds = value; }
        }

        /// <summary>
        /// False once Close was asked.
        /// </summary>
        protected bool CanProcess
        {
            get { return !_closeRequested; }
        }

        /// <summary>
        /// True once the thread has ended.
        /// </summary>
        public bool IsClosed
        {
            get { return _closed; }
        }

        public void Close()
        {
            _closeRequested = true;
            _closeEvent.Set();
        }

        protected abstract void EventWork();

        private void Run()
        {
            try
            {
                ZedLog.Log(LogCategory.Debug, _name + " started");
                _closeEvent.WaitOne(Math.Max(0, _firstDelayMilliseconds));
                while (!_closeRequested)
                {
                    try
                    {
                        EventWork();
                    }
                    catch (Exception ex)
                    {
                        ZedLog.LogError(ex, _name + " EventWork");
                    }
                    if (_closeRequested)
                        break;
                    _closeEvent.WaitOne(Math.Max(0, _passWaitTimeMilliseconds));
                }
                ZedLog.Log(LogCategory.Debug, _name + " stopped");
            }
            finally
            {
                _closed = true;
            }
        }
    }
}
