/*
 * Assessment-specific name for ScreenDatasetData that adds no members of its own.
 */
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.ActivityTemplates.AssessmentTemplate
{
    public class AssessmentDatasetData : ScreenDatasetData
    {       
    }
}
