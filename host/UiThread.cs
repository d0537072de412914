using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace iService.Host
{
    /// <summary>
    /// The one main (UI) thread of the host: actions posted to it run in order on that thread, and
    /// awaits started there come back to it, as on a phone.
    /// </summary>
    public sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _thread;

        public UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        /// <summary>
        /// True when called from the UI thread itself.
        /// </summary>
        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }

            Invoke(() => d(state)).Wait();
        }

        /// <summary>
        /// Runs the action on the UI thread and completes when it has run.
        /// </summary>
        public Task Invoke(Action action) => Invoke(() =>
        {
            action();
            return Task.CompletedTask;
        });

        /// <summary>
        /// Runs the asynchronous function on the UI thread and completes when its task completes.
        /// </summary>
        public Task Invoke(Func<Task> function)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async _ =>
            {
                try
                {
                    await function();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);
            return done.Task;
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("UI thread: " + ex);
                }
            }
        }
    }
}
