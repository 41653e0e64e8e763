// Stand-in for the FSLib library's FSLib.Threading (not served by any package registry):
// a background worker that runs DoWork on a worker thread and reports back like
// System.ComponentModel.BackgroundWorker does.
using System;
using System.ComponentModel;
using System.Threading;

namespace FSLib.Threading
{
    /// <summary>Arguments of a background work item: its argument, result and progress.</summary>
    public class RunworkEventArgs : EventArgs
    {
        private readonly BackgroundWorker _worker;

        public RunworkEventArgs(BackgroundWorker worker, object argument)
        {
            _worker = worker;
            Argument = argument;
        }

        public object Argument { get; set; }
        public object Result { get; set; }
        public Exception Exception { get; set; }
        public int ProgressMax { get; set; }
        public int Progress { get; set; }
        public string Message { get; set; }

        public void ReportProgress(int max, int value, string message)
        {
            Report(max, value, message);
        }

        public void ReportProgress(int value, string message)
        {
            Report(ProgressMax, value, message);
        }

        public void ReportProgress(int value)
        {
            Report(ProgressMax, value, null);
        }

        private void Report(int max, int value, string message)
        {
            ProgressMax = max;
            Progress = value;
            if (_worker != null)
                _worker.RaiseProgress(new RunworkEventArgs(_worker, Argument) { ProgressMax = max, Progress = value, Message = message });
        }
    }

    public class BackgroundWorker
    {
        private AsyncOperation _operation;

        public bool WorkerSupportReportProgress { get; set; }
        public bool IsBusy { get; private set; }

        public event EventHandler<RunworkEventArgs> DoWork;
        public event EventHandler<RunworkEventArgs> WorkerProgressChanged;
        public event EventHandler<RunworkEventArgs> WorkCompleted;
        public event EventHandler<RunworkEventArgs> WorkFailed;

        /// <summary>Runs DoWork on a worker thread; the other events are raised on the caller's context.</summary>
        public void RunWorkASync(object argument)
        {
            IsBusy = true;
            _operation = AsyncOperationManager.CreateOperation(null);
            var e = new RunworkEventArgs(this, argument);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    DoWork?.Invoke(this, e);
                    _operation.PostOperationCompleted(s => { IsBusy = false; WorkCompleted?.Invoke(this, e); }, null);
                }
                catch (Exception ex)
                {
                    e.Exception = ex;
                    _operation.PostOperationCompleted(s => { IsBusy = false; WorkFailed?.Invoke(this, e); }, null);
                }
            });
        }

        internal void RaiseProgress(RunworkEventArgs e)
        {
            if (!WorkerSupportReportProgress || WorkerProgressChanged == null)
                return;
            _operation.Post(s => WorkerProgressChanged?.Invoke(this, e), null);
        }
    }
}
