/*
 * Plain settings record for one sequential action, with the same three fields as SequentialAction.
 */
namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    public class SequentialActionPOCO
    {
        public string ActionName { get; set; }
        public int? ActionParameter { get; set; }
        public bool GoToNextAction { get; set; }
    }
}
