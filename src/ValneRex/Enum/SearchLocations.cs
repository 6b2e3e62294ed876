namespace ValneRex.Enum
{
    /// <summary>
    /// Values follow by position, so reordering would change stored or compared values.
    /// </summary>
    public enum SearchLocations
    {
        /// <summary>
        /// A location loaded from an install path file.
        /// </summary>
        InstallLocation,
        /// <summary>
        /// A subfolder of the profile folder.
        /// </summary>
        /// <seealso cref="ValneRex.Framework.IFile.GetDevFolder"/>
        InstallLocationWriteable,
        /// <summary>
        /// The folder that contains the executable.
        /// </summary>
        ExePath,
        /// <summary>
        /// One level above the executable path.
        /// </summary>
        UpFromExePath,
        /// <summary>
        /// One level above the assembly with the calling method.
        /// </summary>
        UpFromAssemblyPath,
        /// <summary>
        /// All folders beneath the root of every local disk.
        /// </summary>
        RootOfLocalDrives
    };
}
