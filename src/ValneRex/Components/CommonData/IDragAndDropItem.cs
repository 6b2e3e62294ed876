/*
 * An assessment item used for drag and drop, with a settable input sprite.
 */
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Event;

namespace ValneRex.Components.CommonData
{
	public interface IDragAndDropItem: IAssessmentItem, IDownloadable

    {
        ISprite InputSprite { get; set; }
    }
}
