/*
 * Acrobat has no member here, so nothing is at 0, and casts between this enum and
 * PDFViewerPreference keep their values.
 */
namespace ValneRex.Enum
{
    public enum InternalPDFViewer
    {
        LanvaniaViewer = PDFViewerPreference.LanvaniaViewer,
        SumatraPDF = PDFViewerPreference.SumatraPDF
    }
}
