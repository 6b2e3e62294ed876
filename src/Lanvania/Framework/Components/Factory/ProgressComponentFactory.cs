/*
 * Chooses between a progress bar and progress dots from the options' ProgressType and concrete
 * options type, and delegates construction to the injected bar or dots factory.
 */
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;

namespace Lanvania.Framework.Components.Factory
{
	public class ProgressComponentFactory : IProgressComponentFactory
	{
		private readonly IProgressDotsFactory _progressDotsFactory;
		private readonly IProgressBarFactory _progressBarFactory;

		public ProgressComponentFactory(IProgressDotsFactory progressDotsFactory, IProgressBarFactory progressBarFactory)
		{
			_progressDotsFactory = progressDotsFactory;
			_progressBarFactory = progressBarFactory;
		}

		public IProgressComponent CreateProgressComponent(int progressSegmentCount, ProgressOptions progressOptions)
		{
			// No options means no progress display, so the caller gets null.
			if (progressOptions == null)
			{
				return null;
			}

			//if it's labeled a progress bar, and it is a progress bar
			if (progressOptions.ProgressType == ProgressType.Bar
				&& progressOptions is ProgressBarOptions)
			{
				var pbo = progressOptions as ProgressBarOptions;

				return _progressBarFactory.Create(progressSegmentCount, pbo.Orientation, pbo.Location,
					pbo.Length, pbo.Width, pbo.ForegroundColor, pbo.BackgroundColor, pbo.ShowUncompletedProgress);
			}

			//if it's labeled a dot, and it is a dot
			if (progressOptions.ProgressType == ProgressType.Dots
				&& progressOptions is ProgressDotOptions)
			{
				var pdo = progressOptions as ProgressDotOptions;

				return _progressDotsFactory.Create(progressSegmentCount, pdo.DotSpacing);
			}

			// Reached when the label and the options type disagree, such as ProgressType.Bar on a
			// ProgressDotOptions instance, or for any other type; these yield null rather than an
			// error.
			return null;
		}
	}
}
