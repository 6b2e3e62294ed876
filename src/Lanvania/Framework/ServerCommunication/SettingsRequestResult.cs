/*
 * Adds a settings dictionary to the base request result; the constructor starts it empty and never
 * null, whatever the success flag.
 */
using System.Collections.Generic;

namespace Lanvania.Framework.ServerCommunication
{
    public class SettingsRequestResult : RequestResult
    {
        public Dictionary<string, object> Settings { get; set; }

        public SettingsRequestResult(bool success) : base(success)
        {
            this.Settings = new Dictionary<string, object>();
        }
    }
}
