/*
 * Adds no members, only a distinct type over assessment item data.
 */
namespace Assets.Source.Framework.Components.CommonData
{
    public class SentenceBuilderSentencePOCO : AssessmentItemPOCO
    {
    }
}
