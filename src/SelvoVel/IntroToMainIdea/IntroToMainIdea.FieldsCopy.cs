/*
 * Holds the audio, graphic and text references that this activity's states share across calls.
 * Each state method assigns, positions and disposes these fields in turn, so a field set in one
 * state is read in a later one.
 */
using SelvoVel.Common;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace SelvoVel.IntroToMainIdea
{
    [ActivityVisibility(ReleaseLevel.GoldMaster, ReleaseVisibility.Visible)]
    [ProductFeature(Product.Core)]
    public partial class IntroToMainIdea : Activity
    {
        IAudio _imiq44;
        IAudio _imiq36;
        IAudio _imiq37;
        IAudio _imiq38;
        IAudio _imiq39;
        IAudio _imiq40;
        IAudio _imiq41;
        IAudio _imiq42;
        IAudio _imiq43;

        /// <summary>
        /// This field is not loaded on its own. A press handler in State8 points it at _imiq41,
        /// _imiq42 or _imiq43, and State9 plays whichever one was chosen.
        /// </summary>
        IAudio _state9Audio;

        IGraphic _sorryTextBox;
        IGraphic _sorryIcon;

        IGraphic _topicBubble2;

        IGraphic _sorry2Box2;

        IGraphic _sorryMapMain;
        IGraphic _sorryMapBox1Empty;
        IGraphic _sorryMapBox2Empty;
        IGraphic _sorryMapBox3Empty;
        IGraphic _sorryMapBox1Yellow;
        IGraphic _sorryMapBox2Yellow;
        IGraphic _sorryMapBox3Yellow;
        IGraphic _sorryMapBox1Full;
        IGraphic _sorryMapBox2Full;
        IGraphic _sorryMapBox3Full;

        IText _storyTitle;
        IText _storyLine1;
        IText _storyBullet2;
        IText _storyLine2;
        IText _storyBullet3;
        IText _storyLine3;
        IText _storyBullet4;
        IText _storyLine4;
        IText _storyLine5;
    }
}
