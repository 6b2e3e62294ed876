/*
 * Creates multiple-correct question components from a MultCorrectData description, either
 * asynchronously or directly. Create gathers the six box media names and resolves a media set
 * through GetMediaSet. In a continuation it then constructs the MultipleCorrect and completes a
 * TaskCompletionSource that the returned TaskWaitEvent wraps. CreateWithMediaset skips the lookup
 * and builds the component at once, but demands that the caller supply the media set and every box
 * name. The factories and audio manager given to the constructor are passed unchanged into each
 * component.
 */
using System;
using System.Linq;
using QuaviTix.Tasks;
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Event;
using SelvoVel;

namespace Lanvania.Framework.Components.Factory
{
    public class MultipleCorrectFactory : IMultipleCorrectFactory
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

		public MultipleCorrectFactory(IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, ITextFactory textFactory, IAnimationFactory animationFactory, IAudioFactory audioFactory, IVideoFactory videoFactory, IButtonFactory buttonFactory, IMediaSetFactory mediaSetFactory, IRandomFactory randomFactory, IAudioManager audioManager)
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

		public TaskWaitEvent<IMultipleCorrect> Create(MultCorrectData data)
		{
			// Completed from the continuation below rather than returned directly, so the caller
			// waits on the media lookup and the construction together.
			var tcs = new TaskCompletionSource<IMultipleCorrect>();
		    var mediaNames = new[]
		    {
		        data.QuestionBoxName,
		        data.QuestionBoxHighlightName,
		        data.QuestionBoxDimName,
		        data.AnswerBoxName,
		        data.AnswerBoxHighlightName,
		        data.AnswerBoxDimName
		    };

		    // A null result, for example when all six names are given but no media set is, makes
		    // the caller receive null instead of a component.
		    this.GetMediaSet(data.MediaSet, mediaNames)
		        .ContinueWith(x =>
		        {
		            if (x.Result == null)
		            {
		                tcs.SetResult(null);
		                return;
		            }
		            tcs.SetResult(new MultipleCorrect(RectangleFactory, GraphicFactory, TextFactory, 
		                AnimationFactory,AudioFactory, VideoFactory, ButtonFactory, RandomFactory, 
                        AudioManager, x.Result, data.QuestionParts, data.Answers, 
                        data.Orientation, data.TextFontSize, data.Width, data.Height, 
                        data.QuestionAreaWidth, data.QuestionAreaHeight, data.AnswerAreaWidth, data.AnswerAreaHeight,
		                data.QuestionBoxName, data.QuestionBoxHighlightName, data.QuestionBoxDimName,
		                data.AnswerBoxName, data.AnswerBoxHighlightName, data.AnswerBoxDimName,
		                data.QuestionCustomBackground, data.QuestionCustomForeground,
		                data.Randomize, data.CorrectBoxName, data.IncorrectBoxName));
		        }, TaskContinuationOptions.AttachedToParent);

            // The wrapped task finishes only once the continuation above has set a result.
            return new TaskWaitEvent<IMultipleCorrect>(tcs.Task);
		}

        public IMultipleCorrect CreateWithMediaset(MultCorrectData data)
        {
            // Empty names count as missing here, which is stricter than GetMediaSet, where only
            // null names matter. CorrectBoxName and IncorrectBoxName are not checked.
            if (data.MediaSet == null || string.IsNullOrEmpty(data.QuestionBoxName) || string.IsNullOrEmpty(data.QuestionBoxHighlightName) 
                || string.IsNullOrEmpty(data.QuestionBoxDimName) || string.IsNullOrEmpty(data.AnswerBoxName) 
                || string.IsNullOrEmpty(data.AnswerBoxHighlightName) || string.IsNullOrEmpty(data.AnswerBoxDimName))
            {
                throw new ArgumentException("The MediaSet and all medianames must be non-null and non-empty");
            }
            return new MultipleCorrect(RectangleFactory, GraphicFactory, TextFactory,
                AnimationFactory, AudioFactory, VideoFactory, ButtonFactory, RandomFactory, AudioManager, 
                data.MediaSet, data.QuestionParts, data.Answers,
                data.Orientation, data.TextFontSize, data.Width, data.Height,
                data.QuestionAreaWidth, data.QuestionAreaHeight, data.AnswerAreaWidth, data.AnswerAreaHeight,
                data.QuestionBoxName, data.QuestionBoxHighlightName, data.QuestionBoxDimName,
                data.AnswerBoxName, data.AnswerBoxHighlightName, data.AnswerBoxDimName,
                data.QuestionCustomBackground, data.QuestionCustomForeground,
                data.Randomize, data.CorrectBoxName, data.IncorrectBoxName);
        }

	    /// <summary>
	    /// Decides where the box media come from. When every name is non-null, the supplied set is
	    /// used as is, or null if none was given. When any name is null, the
	    /// "Component_MultipleChoice" set is looked up and used alone if no set was supplied.
	    /// Otherwise its records are added to the supplied set. Example: all names set and a set
	    /// given yields an already-completed task holding that set.
	    /// </summary>
	    protected Task<IMediaSet> GetMediaSet(IMediaSet mediaSet, params string[] mediaNames)
	    {
            var tcs = new TaskCompletionSource<IMediaSet>();
	        // An empty string passes this test; only a null name triggers the lookup.
	        if (mediaNames.All(n => n != null))
	        {
	            if (mediaSet == null)
	            {
	                tcs.SetResult(null);
	                return tcs.Task;
	            }

	            tcs.SetResult(mediaSet);
	        }
	        else if (mediaSet == null)
	        {
	            // AttachedToParent ties the continuation to any task this runs inside, so such a
	            // parent does not finish until the result is set.
	            MediaSetFactory.LookupMedia("Component_MultipleChoice").ContinueWith(x =>
	            {
	                tcs.SetResult(x.Result);
	            }, TaskContinuationOptions.AttachedToParent);
	        }
            else
	        {
	            MediaSetFactory.LookupMedia("Component_MultipleChoice").ContinueWith(x =>
	            {
	                // t is the same object the caller passed, so the looked-up records are added
	                // to the caller's set, not to a new one.
	                var t = mediaSet;
	                t.AddMediaRecords(x.Result.GetMediaRecords());
	                tcs.SetResult(t);
	            }, TaskContinuationOptions.AttachedToParent);
	        }

	        return tcs.Task;
	    }
    }
}
