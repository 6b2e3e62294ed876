namespace ValneRex.Enum
{
    /// <summary>
    /// Lists supported configuration file formats. Can be used for either input or output.
    /// </summary>
    public enum ConfigFormat
    {
        /// <summary>
        /// No config file is used - all configuration information is derived from command line args.
        /// All non-switch command line args are treated as configuration sections expressed
        /// in the "xpath-lite" format
        /// </summary>
        Args,

        /// <summary>
        /// When passed as an output type, indicates that config
        /// files should be written as an XML.  Not valid as an input type; when read as an input
        /// type, an XML config file will interpret as <see cref="DotNetConfig"/>.
        /// </summary>
        Xml,

        /// <summary>
        /// Retrieves configuration from a dotnet config file.
        /// </summary>
        DotNetConfig,
        /// <summary>
        /// The members from here on carry no doc comment, and their values follow by position.
        /// </summary>
        Registry,
        IniStandard,
        IniPython,
        IniSamba,
        /// <summary>
        /// Configuration here is not written back to any store.
        /// </summary>
        NonPersistent
    }
}
