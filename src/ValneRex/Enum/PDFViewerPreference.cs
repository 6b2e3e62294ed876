namespace ValneRex.Enum
{
    public enum PDFViewerPreference
    {
        /// <summary>
        /// Acrobat is 0, so LanvaniaViewer is 1 and SumatraPDF is 2, the values InternalPDFViewer
        /// copies.
        /// </summary>
        Acrobat,
        LanvaniaViewer,
        SumatraPDF
    }
}
