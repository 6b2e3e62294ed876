/*
 * Abstract base for results that carry a string key and a success flag, both fixed at
 * construction; each subclass decides how GetValue<T> returns its value.
 */
using System;

namespace ValneRex.Framework
{
    public abstract class StudentDataProviderEventArgs : EventArgs
    {
        private readonly String _key;
        private readonly Boolean _success;

        public abstract T GetValue<T>();

        protected StudentDataProviderEventArgs(String key, Boolean success)
        {
            _key = key;
            _success = success;
        }

        public String Key
        {
            get { return _key; }
        }

        public Boolean Success
        {
            get { return _success; }
        }
    }
}
