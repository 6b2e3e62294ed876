namespace ValneRex.Primitives
{
    /// <summary>
    /// A microphone that keeps its recordings as files and can hand back a recording's bytes by
    /// name, so nobody needs to keep the recorded clips in memory.
    /// </summary>
    public interface IMicWithFileSystemAccess : IMicrophone
    {
        /// <summary>
        /// The stored bytes of the recording of the given name.
        /// </summary>
        byte[] GetRawBytes(string recordingName);
    }
}
