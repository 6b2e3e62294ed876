namespace Lanvania.Services.RequestsAndResponses
{
    using System;
    using Agatha.Common.Attributes;

    /// <summary>
    /// Gets last change to settings table
    /// </summary>
    [DataContract]
    public class GetLastSettingChangeTimeResponse : LanvaniaResponse
    {
        /// <summary>
        /// The last setting change time
        /// </summary>
        private DateTime LastSettingChangeTimeField;

        /// <summary>
        /// Gets or sets the last change time.
        /// </summary>
        /// <value>The last change time.</value>
        public DateTime LastSettingChangeTime
        {
            get
            {
                // DateTime is a struct, so an unset value is DateTime.MinValue, not null. The Kind
                // is not fixed here.
                return LastSettingChangeTimeField;
            }

            set
            {
                LastSettingChangeTimeField = value;
            }
        }
    }
}
