/*
 * Checks a TaskQueue built from two tasks: it must finish only once DoneCollectingTasks has been
 * called and every added task has completed. The expected order shows its own continuation running
 * after both tasks' continuations, in the order the tasks completed.
 */
using System.Collections.Generic;
using QuaviTix.Tasks;
using Xunit;

namespace SelvoVel.Tests
{
    public class TaskQueueTests
    {
        [Fact]
        public void QueueCompletesAfterItsLastTaskAndDoneCollecting()
        {
            var order = new List<string>();
            var first = new TaskCompletionSource<int>();
            var second = new TaskCompletionSource<int>();
            var queue = new TaskQueue();
            queue.Add(first.Task.ContinueWith(t => order.Add("first")));
            queue.Add(second.Task.ContinueWith(t => order.Add("second")));
            queue.ContinueWith(t => order.Add("queue"));

            // The second task finishes while the first is still pending, so closing the queue is
            // not enough for it to complete.
            second.SetResult(2);
            queue.DoneCollectingTasks();
            Assert.False(queue.IsCompleted);
            first.SetResult(1);

            Assert.True(queue.IsCompleted);
            Assert.Equal(new[] { "second", "first", "queue" }, order);
        }
    }
}
