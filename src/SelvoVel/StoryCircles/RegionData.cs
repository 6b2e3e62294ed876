/*
 * Fourteen members numbered 0 to 13: eight location entries come first, then the icon,
 * region-state and audio entries.
 */
namespace SelvoVel.StoryCircles
{
    public enum RegionData
    {
        RegionLocation,
        RegionHiLocation,
        RegionDimLocation,
        Icon1Location,
        Icon2Location,
        ButtonLocation1,
        ButtonLocation2,   
        ButtonLocation3,
        Icon1,
        Icon2,
        Region,
        RegionDim,
        RegionHi,
        RegionAudio
    };
}
