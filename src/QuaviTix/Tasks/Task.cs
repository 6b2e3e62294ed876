/*
 * A minimal waitable task whose completion is a ManualResetEvent and whose continuation is one
 * replaceable OnResult action. SetResult or SetException sets the event and then invokes OnResult.
 * ContinueWith installs a new OnResult, runs it at once if the event is already set, and returns a
 * new task that the continuation completes. Task<TResult> adds a stored result and passes this
 * task's exception on to its continuation task. TaskCompletionSource wraps a Task<TResult> so that
 * outside code can complete it, and WhenAll builds on one.
 */
using System;
using System.Threading;

namespace QuaviTix.Tasks {
    /// <summary>
    /// A simple waitable task built on a ManualResetEvent; completion is signalled before the
    /// continuation runs.
    /// </summary>
    public class Task {
        public void SetResult() {
            ResultEvent.Set();
            OnResult();
        }

        public static Task<TResult> FromResult<TResult>(TResult result) {
            return new Task<TResult>(result);
        }

        public void Wait() {
            ResultEvent.WaitOne();
        }

        public bool IsCompleted {
            // WaitOne(0) tests the event without blocking, so this turns true once SetResult or
            // SetException has run.
            get { return ResultEvent.WaitOne(0); }
        }

        public bool IsFaulted {
            // A faulted task also reports IsCompleted as true, because SetException sets the event
            // too.
            get { return Exception != null; }
        }

        public Exception Exception { get; private set; }

        public void SetException(Exception exception) {
            Exception = exception;
            ResultEvent.Set();
            OnResult();
        }

        /// <summary>
        /// Each call replaces OnResult, so only the last continuation registered fires; if the task
        /// is already done, it runs at once on the caller's thread.
        /// </summary>
        public Task ContinueWith(Action<Task> continuationAction, TaskContinuationOptions options = TaskContinuationOptions.ExecuteSynchronously) {
            var continuationTask = new Task();
            // The flag lets the continuation body run at most once, even if the completing thread
            // and the check below both call OnResult when completion races with registration.
            var ran = 0;
            OnResult = () => {
                if (Interlocked.Exchange(ref ran, 1) != 0) { return; }
                continuationAction(this);
                continuationTask.SetResult();
            };

            // This covers a task that finished before the continuation was registered.
            if (ResultEvent.WaitOne(0)) {
                OnResult();
            }

            return continuationTask;
        }

        public static Task WhenAll(params Task[] tasks) {
            int completedCount = 0;
            var total = tasks.Length;
            var tcs = new TaskCompletionSource<object>();

            foreach (var task in tasks) {
                // Each call replaces that task's OnResult, so a continuation registered earlier on
                // a task passed in here no longer fires.
                task.ContinueWith(
                    x => {
                        // Interlocked makes sure exactly one continuation sees the final count.
                        if (Interlocked.Increment(ref completedCount) == total) {
                            tcs.SetResult(new object());
                        }
                    }, TaskContinuationOptions.ExecuteSynchronously
                );
            }

            // With no tasks, no continuation would ever fire, so the result is set here; WhenAll()
            // with no arguments returns a task that is already complete.
            if (total == 0) {
                tcs.SetResult(new object());
            }

            return tcs.Task;
        }

        protected readonly ManualResetEvent ResultEvent = new ManualResetEvent(false);
        protected Action OnResult = () => { };
    }

    public class Task<TResult> : Task {
        public Task() { }

        /// <summary>
        /// Used by FromResult: it marks completion without calling OnResult, since nothing can be
        /// registered on the task yet.
        /// </summary>
        internal Task(TResult result) {
            _result = result;
            ResultEvent.Set();
        }

        public new Task<TNewResult> ContinueWith<TNewResult>(Func<Task<TResult>, TNewResult> continuationFunction, TaskContinuationOptions options = TaskContinuationOptions.ExecuteSynchronously) {
            var continuationTask = new Task<TNewResult>();
            var ran = 0;
            OnResult = () => {
                if (Interlocked.Exchange(ref ran, 1) != 0) { return; }
                // The function runs even when this task faulted; its return value is then dropped
                // in favour of the exception.
                var result = continuationFunction(this);
                // The exception checked is this task's, which is passed on to the continuation
                // task.
                if (Exception != null) {
                    continuationTask.SetException(Exception);
                } else {
                    continuationTask.SetResult(result);
                }
            };

            if (ResultEvent.WaitOne(0)) {
                OnResult();
            }

            return continuationTask;
        }

        public new Task ContinueWith(Action<Task<TResult>> continuationAction, TaskContinuationOptions options = TaskContinuationOptions.ExecuteSynchronously) {
            var continuationTask = new Task();
            var ran = 0;
            OnResult = () => {
                if (Interlocked.Exchange(ref ran, 1) != 0) { return; }
                continuationAction(this);
                if (Exception != null) {
                    continuationTask.SetException(Exception);
                } else {
                    continuationTask.SetResult();
                }
            };

            if (ResultEvent.WaitOne(0)) {
                OnResult();
            }

            return continuationTask;
        }

        public TResult Result {
            get {
                // A faulted task rethrows its stored exception; an incomplete task returns
                // default(TResult) without waiting.
                if (IsFaulted) {
                    throw Exception;
                }
                return _result;
            }
        }

        /// <summary>
        /// Setting a second time throws; SetException has no such guard.
        /// </summary>
        internal void SetResult(TResult result) {
            if (ResultEvent.WaitOne(0)) {
                throw new InvalidOperationException("Result has already been set");
            }
            _result = result;
            ResultEvent.Set();
            OnResult();
        }

        private TResult _result;
    }

    public class TaskCompletionSource<TResult> {
        public Task<TResult> Task {
            get { return _task; }
        }

        public void SetResult(TResult result) {
            // This forwards to the internal SetResult, so a second call throws
            // InvalidOperationException.
            _task.SetResult(result);
        }

        public void SetException(Exception exception) {
            _task.SetException(exception);
        }

        /// <summary>
        /// The source creates one task with itself and exposes that same instance through Task.
        /// </summary>
        private readonly Task<TResult> _task = new Task<TResult>();
    }
}
