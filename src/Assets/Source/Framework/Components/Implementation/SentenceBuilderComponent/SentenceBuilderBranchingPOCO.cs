/*
 * Plain data that pairs a selected option id and a blank id with a new option group id.
 */
namespace Assets.Source.Framework.Components.Implementation.SentenceBuilderComponent
{
    public class SentenceBuilderBranchingPOCO
    {

        public SentenceBuilderBranchingPOCO()
        {
        }

        public string SelectedOptionId { get; set; }

        public string BlankId { get; set; }

        public string NewOptionGroupId { get; set; }

    }

}
