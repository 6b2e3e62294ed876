/*
 * Builds a Spanish letter-colouring activity on top of the ArtWithAPurpose activity and reuses its
 * media set. It replaces the instruction and colour-name clips and loads letter images, thumbnails
 * and audio from the current dataset. It also drives highlighting from instruction clips starting
 * and stopping. The audio handlers match clips by the exact names passed to InitializeAudio in
 * State1InitializeAudios, so the two places must stay in step.
 */
using SelvoVel.ArtWithAPurpose;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.LetrasYColores {
  [ProductFeature(Product.Espanol)]
  [ActivityVisibility(ReleaseLevel.Live, ReleaseVisibility.Featured)]
  public class LetrasYColores : ArtWithAPurpose.ArtWithAPurpose {

    public LetrasYColores(ActivityDependencies dependencies)
      : base(dependencies) {

      StateManager.WaitFor(AddMediaFromAnotherMediaSet("ArtWithAPurpose"));
    }

    protected override void State1InitializeAudios() {
      _instruct1 = InitializeAudio("LYC_instruct_ready_esp", AudioType.Vocabulary);
      _instruct2 = InitializeAudio("LYC_instruct_how_esp", AudioType.Vocabulary);
      _instruct3 = InitializeAudio("LYC_instruct_colors_esp", AudioType.Vocabulary);
      _instruct4 = InitializeAudio("LYC_instruct_create_esp", AudioType.Vocabulary);
      _instruct5 = InitializeAudio("LYC_instruct_erase_esp", AudioType.Vocabulary);
      // These two clips are passed to InitializeAudio without an AudioType argument, unlike every
      // other clip here.
      _instruct6 = InitializeAudioSequence(InitializeAudio("LYC_instruct_through_esp"), InitializeAudio("LYC_instruct_another_esp"));
      _instruct7 = InitializeAudio("LYC_instruct_yourturn_esp", AudioType.Vocabulary);
      _instruct8 = InitializeAudio("LYC_instruct_finish_esp", AudioType.Vocabulary);
      _instruct9 = InitializeAudio("LYC_instruct_more_esp", AudioType.Vocabulary);
      _instruct10 = InitializeAudio("LYC_instruct_letsgo_esp", AudioType.Vocabulary);
      _black = InitializeAudio("LYC_colors_black_esp", AudioType.Activity);
      _blue = InitializeAudio("LYC_colors_blue_esp", AudioType.Activity);
      _brown = InitializeAudio("LYC_colors_brown_esp", AudioType.Activity);
      _gray = InitializeAudio("LYC_colors_gray_esp", AudioType.Activity);
      _green = InitializeAudio("LYC_colors_green_esp", AudioType.Activity);
      _orange = InitializeAudio("LYC_colors_orange_esp", AudioType.Activity);
      _pink = InitializeAudio("LYC_colors_pink_esp", AudioType.Activity);
      _purple = InitializeAudio("LYC_colors_purple_esp", AudioType.Activity);
      _red = InitializeAudio("LYC_colors_red_esp", AudioType.Activity);
      _white = InitializeAudio("LYC_colors_white_esp", AudioType.Activity);
      _yellow = InitializeAudio("LYC_colors_yellow_esp", AudioType.Activity);
    }

    private Common.DynamicDataPOCOs.LetrasYColoresDatasetData _datasetData;

    protected override void PopulateImageLists() {
      // A new provider is created for each call, and the current DataSet number selects which
      // dataset JSON is read.
      _datasetData = new LetrasYColoresDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

      // The three lists stay index-aligned: each letter adds one drawable image, one thumbnail
      // from the same graphic name and one audio clip. Index i in every list therefore refers to
      // the same letter.
      foreach (var oneData in _datasetData.Letters) {
        _fullImages.Add(InitializeDrawableGraphic(oneData.Graphic));
        _thumbnails.Add(InitializeGraphic(oneData.Graphic));
        _thumbnailAudios.Add(InitializeAudio(oneData.Audio, AudioType.Activity));
      }
    }

    /// <summary>
    /// Returns true only once, on the first check with 7 or more clicks. For example, 6 clicks
    /// gives false, 7 gives true and sets _firstTimeFiveClicks, and 8 then gives false.
    /// </summary>
    protected override bool PlayWantColorMoreAudio() {
      if (_clicks >= 7) {
        if (!_firstTimeFiveClicks) {
          _firstTimeFiveClicks = true;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The tutorial plays only on the very first play of the activity.
    /// </summary>
    protected override bool ShouldPlayTutorial() {
      return IsFirstTimeEver;
    }

    public override void AudioManager_AudioStarted(object sender, AudioEventArgs e) {
      if (e.AudioRecord.Name == "LYC_instruct_finish_esp")
        HighlightColors();
      if (e.AudioRecord.Name == "LYC_instruct_more_esp") {
        // Highlighting of the lets-go control is delayed by 5200 ms after the "more" clip starts.
        var timer = InitializeActivityTimer(5200, HighlightLetsGo);
        timer.Start();
      }
      if (e.AudioRecord.Name == "LYC_instruct_letsgo_esp")
        NavBar.Highlight(NavBarButton.RightArrow);
    }

    /// <summary>
    /// Each highlight made when a clip starts is cleared here when that clip stops. Both the "more"
    /// and "letsgo" clips clear the right arrow.
    /// </summary>
    public override void AudioManager_AudioStopped(object sender, AudioEventArgs e) {
      if (e.AudioRecord.Name == "LYC_instruct_finish_esp")
        UnhighlightColors();
      if (e.AudioRecord.Name == "LYC_instruct_more_esp")
        NavBar.Unhighlight(NavBarButton.RightArrow);
      if (e.AudioRecord.Name == "LYC_instruct_letsgo_esp")
        NavBar.Unhighlight(NavBarButton.RightArrow);
    }
  }
}
