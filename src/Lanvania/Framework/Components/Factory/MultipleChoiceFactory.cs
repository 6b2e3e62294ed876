/*
 * Builds a multiple-choice control without blocking: it first works out which media set the
 * control should draw its boxes from, then builds the control once that set is available. Create
 * passes the six box sprite names to GetMediaSet. When every name is supplied, the caller's media
 * set is used as it is. When any name is missing, the shared "Component_MultipleChoice" media is
 * looked up and either used alone or merged into the caller's set. A null media set makes the
 * returned event complete with null instead of a control.
 */
using System.Linq;
using SelvoVel;
using QuaviTix.Tasks;
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;

namespace Lanvania.Framework.Components.Factory
{
    public class MultipleChoiceFactory : IMultipleChoiceFactory
    {
        protected readonly IRectangleFactory RectangleFactory;
        protected readonly IGraphicFactory GraphicFactory;
        protected readonly ITextFactory TextFactory;
        protected readonly IAnimationFactory AnimationFactory;
        protected readonly IAudioFactory AudioFactory;
        protected readonly IVideoFactory VideoFactory;
        protected readonly IButtonFactory ButtonFactory;
        protected readonly IMediaSetFactory MediaSetFactory;
        protected readonly IRandomFactory RandomFactory;
        protected readonly IAudioManager AudioManager;

        public MultipleChoiceFactory(IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, ITextFactory textFactory, IAnimationFactory animationFactory, IAudioFactory audioFactory, IVideoFactory videoFactory, IButtonFactory buttonFactory, IMediaSetFactory mediaSetFactory, IRandomFactory randomFactory, IAudioManager audioManager)
        {
            RectangleFactory = rectangleFactory;
            GraphicFactory = graphicFactory;
            TextFactory = textFactory;
            AnimationFactory = animationFactory;
            AudioFactory = audioFactory;
            VideoFactory = videoFactory;
            ButtonFactory = buttonFactory;
            MediaSetFactory = mediaSetFactory;
            RandomFactory = randomFactory;
            AudioManager = audioManager;
        }

        public TaskWaitEvent<IMultipleChoice> Create(MultChoiceData data)
        {
            var tcs = new TaskCompletionSource<IMultipleChoice>();
            // These are the same six names later passed to MultipleChoice. Any null among them
            // triggers the fallback media lookup in GetMediaSet.
            string[]
                names = new[]
                {
                    data.QuestionBoxName, data.QuestionBoxHighlightName, data.QuestionBoxDimName,
                    data.AnswerBoxName, data.AnswerBoxHighlightName, data.AnswerBoxDimName
                };
            GetMediaSet(data.MediaSet, names).ContinueWith(x =>
            {
                // A null set is reported to the caller as a null control rather than an exception.
                // With all names supplied, this happens whenever data.MediaSet is null.
                if (x.Result == null)
                {
                    tcs.SetResult(null);
                    return;
                }

                tcs.SetResult(new MultipleChoice(RectangleFactory, GraphicFactory, TextFactory, AnimationFactory, AudioFactory, VideoFactory, ButtonFactory, RandomFactory, AudioManager, x.Result, data.QuestionParts, data.Answers, data.Orientation, data.TextFontSize, data.Width, data.Height, data.QuestionAreaWidth, data.QuestionAreaHeight, data.AnswerAreaWidth, data.AnswerAreaHeight, data.QuestionBoxName, data.QuestionBoxHighlightName, data.QuestionBoxDimName, data.AnswerBoxName, data.AnswerBoxHighlightName, data.AnswerBoxDimName, data.QuestionCustomBackground, data.QuestionCustomForeground, true));
            }, TaskContinuationOptions.ExecuteSynchronously);

            // The caller waits on the TaskWaitEvent instead of the task itself.
            // ExecuteSynchronously means the control is built on whichever thread completed the
            // media lookup.
            return new TaskWaitEvent<IMultipleChoice>(tcs.Task);
        }


        protected Task<IMediaSet> GetMediaSet(IMediaSet mediaSet, params string[] mediaNames)
        {
            var tcs = new TaskCompletionSource<IMediaSet>();

            // If every name was given, no lookup is done and the task completes at once with the
            // supplied set, which may be null.
            if (mediaNames.All(n => n != null))
            {
                if (mediaSet == null)
                    tcs.SetResult(null);
                else
                    tcs.SetResult(mediaSet);
            }
            else
            {
                if (mediaSet == null)
                {
                    // With no caller set, the looked-up default media set becomes the result.
                    MediaSetFactory.LookupMedia("Component_MultipleChoice", 1, true).ContinueWith(x =>
                    {
                        tcs.SetResult(x.Result);
                    }, TaskContinuationOptions.ExecuteSynchronously);
                }
                else
                {
                    // With a caller set, the default records are added into that same set and it
                    // is returned, so the caller's set object itself gains the default media.
                    MediaSetFactory.LookupMedia("Component_MultipleChoice", 1, true).ContinueWith(x =>
                    {
                        var modifiedMediaSet = mediaSet;

                        modifiedMediaSet.AddMediaRecords(x.Result.GetMediaRecords());

                        tcs.SetResult(modifiedMediaSet);
                    }, TaskContinuationOptions.ExecuteSynchronously);
                }
            }

            return tcs.Task;
        }
    }
}
