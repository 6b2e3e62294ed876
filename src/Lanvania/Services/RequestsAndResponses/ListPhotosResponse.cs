namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// The fetch all photos response
    /// </summary>
    [DataContract]
    public class ListPhotosResponse : LanvaniaResponse
    {
        /// <summary>
        /// The photos
        /// </summary>
        private Photo[] PhotosField;            

        /// <summary>
        /// Gets or sets the photos.
        /// </summary>
        /// <value>
        /// The photos.
        /// </value>
        public Photo[] Photos
        {
            get
            {
                // This is null when never set. On the wire, an empty array is written differently
                // from null.
                return PhotosField;
            }

            set
            {
                PhotosField = value;
            }
        }       
    }
}
