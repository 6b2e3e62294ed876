namespace Lanvania.Services.RequestsAndResponses
{
    using System.Collections.Generic;
    using Agatha.Common.Attributes;

    /// <summary>
    /// Request for all the loaded setting names
    /// </summary>
    [DataContract]
    public class LoadAllSettingNamesResponse : LanvaniaResponse
    {
        /// <summary>
        /// The loaded setting names
        /// </summary>
        private List<string> NamesField;

        /// <summary>
        /// Gets or sets the names.
        /// </summary>
        /// <value>The names.</value>
        public List<string> Names
        {
            get
            {
                // This is a List rather than an array. It is null when never set, and duplicates
                // are not removed here.
                return NamesField;
            }

            set
            {
                NamesField = value;
            }
        }
    }
}
