/*
 * Holds the state of one sentence blank on top of a drag-and-drop target: the blank's text in raw
 * and formatted form with their indices, the option placed in it, its position, and audio for
 * before and after. The constructor hands every argument to the base target and then builds the
 * two optional audios from the data's names.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

using Assets.Source.Framework.Components.Implementation.DragAndDropComponent;

namespace Assets.Source.Framework.Components.Implementation.SentenceBuilder
{
    /// <summary>
    /// Drag-and-drop target that also carries the sentence text state and the option placed in it.
    /// </summary>
    public class SentenceBuilderBlank : DragAndDropTarget, ISentenceBuilderBlank
    {
        public bool IsSubmitted { get; set; }

        /// <summary>
        /// Nothing in this class assigns the strings, indices, option or position below, so they
        /// keep their defaults (null for the strings and Option, 0 for the indices) until a caller
        /// sets them.
        /// </summary>
        public string BlankString { get; set; }
        public string BlankFormattedString { get; set; }
        public string InitialBlankString { get; set; }
        public int BlankFormattedTextIndex { get; set; }
        public int BlankTextIndex { get; set; }
        public ISentenceBuilderOption Option { get; set; }
        public Point BlankPosition { get; set; }

        public IAudio BeforeAudio { get; set; }
        public IAudio AfterAudio { get; set; }

        /// <summary>
        /// The base constructor runs first with the same arguments, so the target's own setup is
        /// finished before either audio is created; parent defaults to null.
        /// </summary>
        public SentenceBuilderBlank(GameObjectBase gameObject, IMediaSet mediaSet, IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory, ISentenceBuilderBlankData data, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData, IActivityTimerFactory activityTimerFactory, ISprite parent = null)
            : base(gameObject, mediaSet, audioFactory, rectangleFactory, graphicFactory, animationFactory, textFactory, data, textFormattingData, additionalTextFormattingData, activityTimerFactory, parent)
        {
            // Each side's audio is created only when its name is non-empty. Otherwise AfterAudio
            // or BeforeAudio stays null, so callers must null-check before playing it.
            if (!string.IsNullOrEmpty(data.AfterAudio))
            {
                AfterAudio = audioFactory.Create(mediaSet, data.AfterAudio, ValneRex.Enum.AudioType.CommonAudio, AudioRequirement.Optional);
            }

            if (!string.IsNullOrEmpty(data.BeforeAudio))
            {
                BeforeAudio = audioFactory.Create(mediaSet, data.BeforeAudio, ValneRex.Enum.AudioType.CommonAudio, AudioRequirement.Optional);
            }

        }

    }
}
