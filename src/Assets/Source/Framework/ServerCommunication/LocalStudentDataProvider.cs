/*
 * Keeps student values in an in-memory dictionary and serves the asynchronous get/set interface
 * synchronously. Each call does its work and raises its completion event before returning, so
 * handlers must be attached before the call.
 */
using System;
using System.Collections.Generic;
using QuaviTix.Extensions;
using ValneRex.Framework;

namespace Assets.Source.Framework.ServerCommunication
{
    public class LocalStudentDataProvider : IStudentDataProvider
    {
        private class LocalStudentDataProviderEventAgs : StudentDataProviderEventArgs
        {
            private readonly object _value;

            public LocalStudentDataProviderEventAgs(string key, object value) : base(key, true)
            {
                _value = value;
            }

            public override T GetValue<T>()
            {
                return _value is T ? (T)_value : default(T);
            }
        }

        /// <summary>
        /// Values of any type share one store; GetValue&lt;T&gt; on the event args returns
        /// default(T) when the stored object is not a T.
        /// </summary>
        private readonly Dictionary<string, Object> _studentData = new Dictionary<string, Object>();

        // GET
        public event EventHandler<StudentDataProviderEventArgs> OnGetValueCompleted;

        public void GetValueAsync(string key)
        {
            object value;
            // A missing key leaves value null, so the event still fires and readers get
            // default(T).
            _studentData.TryGetValue(key, out value);
            OnGetValueCompleted.RaiseEvent(this, new LocalStudentDataProviderEventAgs(key, value));
        }

        // SET
        public event EventHandler<StudentDataProviderEventArgs> OnSetValueCompleted;

        public void SetValueAsync<T>(string key, T value)
        {
            _studentData[key] = value;
            OnSetValueCompleted.RaiseEvent(this, new LocalStudentDataProviderEventAgs(key, value));
        }
    }
}
