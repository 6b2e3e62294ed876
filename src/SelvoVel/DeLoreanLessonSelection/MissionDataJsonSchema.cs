/*
 * Minimal serialization shape of a mission, holding its UI metadata as one string.
 */
namespace SelvoVel.DeLoreanLessonSelection
{
    internal class MissionDataJsonSchema
    {
        public string Identifier { get; set; }

        public MissionState State { get; set; }

        public string UiMetadata { get; set; }
    }
}
