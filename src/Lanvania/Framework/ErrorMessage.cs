/*
 * Holds an error text. StaticErrorMessage routes every instance to one lazily created static
 * ErrorMessage, so an error set through any instance can be read through all of them.
 */
using ValneRex.Framework;

namespace Lanvania.Framework
{
    public class ErrorMessage : IErrorMessage
    {
        public string Error { get; set; }
    }

    public class StaticErrorMessage : IErrorMessage
    {
        private static ErrorMessage _errorMessage;

        private ErrorMessage Instance
        {
            get { return _errorMessage ?? (_errorMessage = new ErrorMessage()); }
        }

        public string Error
        {
            get { return Instance.Error; }
            set { Instance.Error = value; }
        }
    }
}
