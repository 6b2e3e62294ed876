/*
 * Plays a reward tutorial video as an activity marked with the debug release level. The
 * constructor starts an asynchronous media lookup, and WaitForMediaSet repeats until that result
 * has been stored, then moves on to PlayVideo. PlayVideo steps through its interactions: it
 * creates and downloads the video, then sizes it to 800×600 at the origin and plays it, and
 * finally calls LetsGo.
 */
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.RewardSystemVideo
{
  [ActivityVisibility(ReleaseLevel.Debug, ReleaseVisibility.Prominent)]
  public class RewardSystemVideo : Activity
  {
    private readonly IVideoFactory _videoFactory;
    private IMediaSet mediaSet;
    private IVideo _video;

    public RewardSystemVideo(ActivityDependencies dependencies, IMediaSetFactory mediaSetFactory, IVideoFactory videoFactory): base(dependencies)
    {
      // The continuation runs only when the task completes successfully. On a fault or
      // cancellation mediaSet stays null and WaitForMediaSet keeps repeating.
      mediaSetFactory.LookupMedia("RewardScreen", 0, true).ContinueWith(SetMediaSet, TaskContinuationOptions.OnlyOnRanToCompletion);
      _videoFactory = videoFactory;
    }

    private void SetMediaSet(Task<IMediaSet> obj)
    {
      mediaSet = obj.Result;
    }

    [State((int)State.WaitForMediaSet)]
    public void WaitForMediaSet()
    {
      switch (StateManager.Interaction)
      {
        default:
          if (mediaSet != null)
            StateManager.GoToState((int)State.PlayVideo);
          else
            StateManager.RepeatInteraction();
          break;
      }
    }

    [State((int)State.PlayVideo)]
    public void PlayVideo()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          _video = _videoFactory.Create(AudioManager, mediaSet, "RewardSystemTutorial");
          StateManager.WaitFor(_video.Download());
          break;
        case 1:
          _video.Resize(800, 600);
          _video.Location = Point.Origin;
          StateManager.WaitFor(_video.Play());
          break;
        case 2:
          LetsGo();
          break;
        default:
          // Any interaction after the third simply repeats.
          StateManager.RepeatInteraction();
          break;
      }
    }
  }
}
