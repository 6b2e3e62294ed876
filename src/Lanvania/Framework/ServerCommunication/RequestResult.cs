using System;

namespace Lanvania.Framework.ServerCommunication
{
    /// <summary>
    /// Custome event arguments for sending data to the requesting classes that issued a web
    /// request.
    /// </summary>
    public class RequestResult : EventArgs
    {
        #region Public Members

        /// <summary>
        /// Only this flag travels with the event; no status code, content or error text is carried.
        /// </summary>
        public bool Success { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Construct an event arguments object for a web request.
        /// </summary>
        /// <param name="success">Whether or not the web request was successful.</param>
        public RequestResult(bool success)
        {
            Success = success;
        }

        #endregion Constructors
    }
}
