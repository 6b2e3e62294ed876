/*
 * Checks ContinueWith on QuaviTix tasks: a continuation receives the finished antecedent task and
 * its result, and the task it returns carries the antecedent's fault.
 */
using System;
using QuaviTix.Tasks;
using Xunit;

namespace SelvoVel.Tests
{
    public class TaskTests
    {
        [Fact]
        public void ContinuationRunsOnTheResult()
        {
            var source = new TaskCompletionSource<int>();
            var doubled = source.Task.ContinueWith(t => t.Result * 2);
            Assert.False(doubled.IsCompleted);

            // The asserts below read the result with no waiting or frames, so setting the source
            // must run the continuation at once, giving 21 * 2 = 42.
            source.SetResult(21);

            Assert.Equal(42, doubled.Result);
            // A task that is already done runs its continuation at once.
            Assert.Equal(43, Task.FromResult(42).ContinueWith(t => t.Result + 1).Result);
        }

        [Fact]
        public void FaultPassesToTheContinuationTask()
        {
            var source = new TaskCompletionSource<int>();
            Task<int> seen = null;
            var next = source.Task.ContinueWith(t => { seen = t; });
            var error = new InvalidOperationException("lost");

            // The continuation itself never throws, yet the test expects the same exception object
            // to show up on the task it returns.
            source.SetException(error);

            Assert.Same(source.Task, seen);
            Assert.True(next.IsCompleted);
            Assert.Same(error, next.Exception);
        }
    }
}
