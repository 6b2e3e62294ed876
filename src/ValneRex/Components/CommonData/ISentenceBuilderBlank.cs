/*
 * A drag-and-drop target for a sentence blank that holds the blank's plain and formatted text with
 * their indexes, the placed option, and audio for before and after.
 */
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Event;

namespace ValneRex.Components.CommonData
{
    public interface ISentenceBuilderBlank: IDragAndDropTarget
    {
        bool IsSubmitted { get; set; }

        string BlankString { get; set; }
        string BlankFormattedString { get; set; }
        string InitialBlankString { get; set; }
        int BlankFormattedTextIndex { get; set; }
        int BlankTextIndex { get; set; }

        ISentenceBuilderOption Option { get; set; }

        Point BlankPosition { get; set; }

        IAudio BeforeAudio { get; set; }
        IAudio AfterAudio { get; set; }

    }
}
