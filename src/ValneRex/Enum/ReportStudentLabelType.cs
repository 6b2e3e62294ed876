namespace ValneRex.Enum
{
    /// <summary>
    /// Defines report label preferences.
    /// </summary>
    /// <remarks>
    /// Note: keep this in sync with
    ///     <see cref="Lanvania.Logging.ReportLabel"/>
    /// </remarks>
    public enum ReportStudentLabelType
    {
        /// <summary>
        /// The values start at minus one, so StudentNameAndNumber is the default value of zero.
        /// </summary>
        StudentNameOnly = -1,
        StudentNameAndNumber = 0,
        StudentNumberOnly = 1,
        NoIndentifyingInfo = 2
    }
}
