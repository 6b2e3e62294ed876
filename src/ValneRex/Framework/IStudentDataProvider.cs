/*
 * Reads and writes values by key without return values, so results come back only through the
 * completion events.
 */
using System;

namespace ValneRex.Framework
{
    public interface IStudentDataProvider
    {
        /// <summary>
        /// Attach the OnGetValueCompleted handler before calling, because a handler added
        /// afterwards can miss a completion raised during the call.
        /// </summary>
        void GetValueAsync(string key);

        event EventHandler<StudentDataProviderEventArgs> OnGetValueCompleted;

        void SetValueAsync<T>(string key, T value);

        event EventHandler<StudentDataProviderEventArgs> OnSetValueCompleted;
    }
}
