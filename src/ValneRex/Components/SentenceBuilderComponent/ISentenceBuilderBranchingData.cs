/*
 * Links a selected option and a blank to a new option group, all by string id.
 */
namespace ValneRex.Components.SentenceBuilderComponent
{
    public interface ISentenceBuilderBranchingData
    {
        string SelectedOptionId { get; set; }

        string BlankId { get; set; }

        string NewOptionGroupId { get; set; }
    }
}
