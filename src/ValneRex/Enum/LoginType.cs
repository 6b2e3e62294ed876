namespace ValneRex.Enum
{
    /// <summary>
    /// The login type used to authenticate a client.
    /// </summary>
    /// <remarks>
    /// This is basically a bit mask so we can detect
    /// both login types from the CKC.
    /// </remarks>
    [System.FlagsAttribute]
    public enum LoginType
    {
        /// <summary>
        /// Flag values, so Student | Teacher gives 3 and shows both login types at once.
        /// </summary>
        Unknown = 0,
        Student = 1 << 0,
        Teacher = 1 << 1, // Teacher report login
        None = 0,
        // A login by the name typed at the login screen: the server tells a student from a teacher.
        Name = Student | Teacher,
        StudentOrTeacher = Student | Teacher,
        Both = Student | Teacher,
        Demo = 1 << 3,
        StudentAccountName = 1 << 4
    }
}
