/*
 * Acts as a task that completes once every added task has finished and DoneCollectingTasks has
 * been called, in either order. Each added task gets a synchronous continuation that repeats this
 * check. The _resultSet flag is set under the lock, so SetResult runs only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviTix.Tasks {
    public class TaskQueue : Task {
        public void Add(Task task) {
            if (_allTasksAdded) {
                throw new InvalidOperationException("Can't add more tasks after DoneCollectingTasks is called.");
            }
            _tasks.Add(task);
            task.ContinueWith(t => FireActionIfAllTasksAreComplete(), TaskContinuationOptions.ExecuteSynchronously);
        }

        private void FireActionIfAllTasksAreComplete() {
            lock (_tasks) {
                // All is true for an empty list, so calling DoneCollectingTasks before any Add
                // completes the queue at once.
                if (_resultSet || !(_tasks.All(t => t.IsCompleted) && _allTasksAdded)) {
                    return;
                }
                _resultSet = true;
            }
            SetResult();
        }

        public void DoneCollectingTasks()
        {
            _allTasksAdded = true;
            FireActionIfAllTasksAreComplete();
        }

        private readonly List<Task> _tasks = new List<Task>();
        private bool _allTasksAdded;
        private bool _resultSet;
    }
}
