/*
 * Builds a book's cover page from a media set. Download creates title, author and illustrator
 * graphics with highlight sprites and voice-over audio whose start and stop events toggle each
 * graphic's highlight. Update lays the page out once everything reports downloaded. ReadPage, or a
 * press on one of the graphics, then plays the matching audio as a sequence. The author and
 * illustrator audio lists are created in Download, so Download must run before IsDownloaded,
 * Update or ReadPage reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
  public class CoverPage : Page
  {
    /// <summary>
    /// Media names looked up in the media set; each highlight uses the "_highlight" name if present
    /// and otherwise falls back to the "_hi" name.
    /// </summary>
    private const string Title = "title";
    private const string Title_Hi = "title_highlight";
    private const string Title_Hi2 = "title_hi";
    private const string Author = "author";
    private const string Author_Hi = "author_highlight";
    private const string Author_Hi2 = "author_hi";
    private const string Illustrator = "illustrator";
    private const string Illustrator_Hi = "illustrator_highlight";
    private const string Illustrator_Hi2 = "illustrator_hi";

    private readonly Point _titleLocation;
    private readonly Point _authorLocation;
    private readonly Point _illustratorLocation;

    private IGraphic _title;
    private IGraphic _author;
    private IGraphic _illustrator;
    private IAudio _titleAudio;
    private List<IAudio> _authorAudio;
    private List<IAudio> _illustratorAudio;
    private readonly List<string> _authorAudioFiles;
    private readonly List<string> _illustratorAudioFiles;
    private AudioSequence _coverAudioSequence;
    /// <summary>
    /// Passed as the interactive flag to every GraphicBookItem built in Layout.
    /// </summary>
    private readonly bool _isClickable;
    /// <summary>
    /// Lets Layout run inside a lock when Update triggers it.
    /// </summary>
    private readonly object _lockObject = new object();

    public CoverPage(PageParams pageParams) : base(pageParams)
    {
      _authorLocation = pageParams.AuthorLocation;
      _illustratorLocation = pageParams.IllustratorLocation;
      _titleLocation = pageParams.TitleLocation;
      _authorAudioFiles = pageParams.AuthorAudioFiles;
      _illustratorAudioFiles = pageParams.IllustratorAudioFiles;
      _isClickable = pageParams.IsClickable;
    }

    public override DownloadWaitEvent Download()
    {
      // The base download runs first; each cover graphic below is then created against Background.
      base.Download();

      // Both lists are recreated on every call, so a repeated Download drops any audio gathered
      // earlier.
      _illustratorAudio = new List<IAudio>();
      _authorAudio = new List<IAudio>();

      // The title only has to exist in the media set; unlike author and illustrator, its location
      // is not checked against the page bounds.
      if (_mediaSet.Graphics.ContainsKey(Title))
      {
        _title = _graphicFactory.Create(_mediaSet, Title, Background, true);
        // Uses Title_Hi if the media set has it, otherwise Title_Hi2 without checking that it
        // exists.
        _title.HighlightSprite = _graphicFactory.Create(_mediaSet, _mediaSet.Graphics.ContainsKey(Title_Hi) ? Title_Hi : Title_Hi2, _title);
        _title.Location = _titleLocation;
        _title.Pressed += CoverPressed;
        // Only the title sets PassthroughEvents; the author and illustrator graphics leave it
        // unset.
        _title.PassthroughEvents = true;
        _title.Enable();
        // The title audio shares the graphic's media name, and its Started and Stopped events turn
        // the title highlight on and off.
        _titleAudio = _audioFactory.Create(_mediaSet, Title, AudioType.VoiceOverTrack);
        _titleAudio.Started += (sender, args) => _title.Highlight();
        _titleAudio.Stopped += (sender, args) => _title.Unhighlight();	
       
      }

      // An author placed off the page (see IsOnScreen) gets no graphic and no audio, and _author
      // stays null, so Layout and IsDownloaded skip it.
      if (_mediaSet.Graphics.ContainsKey(Author) && IsOnScreen(_authorLocation))
      {
        _author = _graphicFactory.Create(_mediaSet, Author, Background);
        _author.HighlightSprite = _graphicFactory.Create(_mediaSet, _mediaSet.Graphics.ContainsKey(Author_Hi) ? Author_Hi : Author_Hi2, _author);
        _author.Location = _authorLocation;
        _author.Pressed += CoverPressed;
        _author.Enable();

        // With a file list, each listed name that exists in the media set adds one audio. Without
        // a list, the "author" name itself is tried. Example: files ["a1","a2"] with only "a1"
        // present gives one audio.
        if (_authorAudioFiles != null)
        {
          foreach (var audioFile in _authorAudioFiles)
            DownloadCoverAudio(audioFile, _authorAudio, _author);
        }
        else
        {
          DownloadCoverAudio(Author, _authorAudio, _author);
        }
      }

      // Follows the same rules as the author block, using the illustrator location and file list.
      if (_mediaSet.Graphics.ContainsKey(Illustrator) && IsOnScreen(_illustratorLocation))
      {
        _illustrator = _graphicFactory.Create(_mediaSet, Illustrator, Background);
        _illustrator.HighlightSprite = _graphicFactory.Create(_mediaSet, _mediaSet.Graphics.ContainsKey(Illustrator_Hi) ? Illustrator_Hi : Illustrator_Hi2, _illustrator);
        _illustrator.Location = _illustratorLocation;
        _illustrator.Pressed += CoverPressed;
        _illustrator.Enable(); 
        
        if (_illustratorAudioFiles != null)
        {
          foreach (var audioFile in _illustratorAudioFiles)
            DownloadCoverAudio(audioFile, _illustratorAudio, _illustrator);
        }
        else
        {
          DownloadCoverAudio(Illustrator, _illustratorAudio, _illustrator);
        }
      }

      return new DownloadWaitEvent(this);
    }

    /// <summary>
    /// Adds audio only when some media-set audio has exactly this name. Missing names are skipped
    /// silently, so the list can end up shorter than the file list, or empty.
    /// </summary>
    private void DownloadCoverAudio(string audioFile, List<IAudio> audioList, IGraphic highlightGraphic)
    {
      if (_mediaSet.Audios.Values.Any(audio => audio.Name == audioFile))
      {
        var titleAudio = _audioFactory.Create(_mediaSet, audioFile, AudioType.VoiceOverTrack);
        titleAudio.Started += (sender, args) => highlightGraphic.Highlight();
        titleAudio.Stopped += (sender, args) => highlightGraphic.Unhighlight(); 
        audioList.Add(titleAudio);
      }
    }
    
    /// <summary>
    /// Bounds are inclusive. With a page width of 1024, X = 1024 counts as on screen and X = 1025
    /// does not; any negative coordinate is off screen.
    /// </summary>
    private bool IsOnScreen(Point p)
    {
      if (p.X < 0 || p.X > DefaultPageWidth || p.Y < 0 || p.Y > DefaultPageHeight)
        return false;
      else
        return true;
    }

    protected override void Update()
    {
        // Layout waits until all cover media report downloaded; the _isLayedOut check stops it
        // repeating once that flag is set.
        if (!_isLayedOut && IsDownloaded)
        {
          lock(_lockObject)
          {
            Layout();
          }
        }
    }

    protected override void Layout()
    {
      // This factor maps the background's natural width onto the default page width, and every
      // cover item is given the same factor.
      var coverScale = DefaultPageWidth / Background.NaturalWidth;

      if (_title != null)
        _pageItems.Add(new GraphicBookItem(_title, null, coverScale, _isClickable));

      if (_author != null)
        _pageItems.Add(new GraphicBookItem(_author, null, coverScale, _isClickable));

      if (_illustrator != null)
        _pageItems.Add(new GraphicBookItem(_illustrator, null, coverScale, _isClickable));

      base.Layout();
    }

    public override PageReadWaitEvent ReadPage(AudioHighlightOption audioHighlightOption)
    {
      _readingPage = true;

      // Reading order is the title, then every author audio, then every illustrator audio.
      var audioList = new List<IAudio> { _titleAudio };
      audioList.AddRange(_authorAudio.ToArray());
      audioList.AddRange(_illustratorAudio.ToArray());

      _coverAudioSequence = new AudioSequence(audioList.ToArray());
      // This handler clears _readingPage when the whole sequence stops.
      _coverAudioSequence.Stopped += CoverAudioSequenceOnStopped;

      var readPageWaitEvent = new PageReadWaitEvent(this);
      _audioManager.Play(_coverAudioSequence);

      return readPageWaitEvent;
    }

    private void CoverAudioSequenceOnStopped(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
    {
        // Unsubscribing keeps this handler from firing again for the same sequence.
        _coverAudioSequence.Stopped -= CoverAudioSequenceOnStopped;
        _readingPage = false;
    }

    /// <summary>
    /// Chooses audio by the pressed graphic's media name: the title plays its single track, while
    /// author or illustrator plays all of its tracks in order. A press starts a new sequence
    /// through the audio manager without touching _readingPage.
    /// </summary>
    private void CoverPressed(object sender, PressEventArgs pressEventArgs)
    {
       var graphic = sender as IGraphic;

       var audios = new List<IAudio>();

      switch(graphic.MediaName)
      {
        case Title:
          audios.Add(_titleAudio);
          break;
        case Author:
          audios.AddRange(_authorAudio);
          break;
        case Illustrator:
          audios.AddRange(_illustratorAudio);
          break;
        default:
          // Only the title, author and illustrator graphics subscribe to this handler, so any
          // other media name means an unexpected sender.
          throw new InvalidOperationException("Audio media name not found for cover item");
      }
      var sequence = new AudioSequence(audios.ToArray());
      _audioManager.Play(sequence);
    }

    /// <summary>
    /// True only when every existing cover graphic, each of its children, every non-null cover
    /// audio and the base page all report downloaded. Absent items are skipped rather than counted
    /// as not ready.
    /// </summary>
    public override bool IsDownloaded
    {
      get
      {
        bool result = true;

        if (_title != null)
        {
          result &= _title.IsDownloaded;
          // Each child is cast to IGraphic, so a child of any other type makes the cast throw.
          foreach (ISprite graphic in _title.Children)
          {
            result &= ((IGraphic) graphic).IsDownloaded;
          }
        }

        if (_titleAudio != null)
        {
          result &= _titleAudio.IsDownloaded;
        }

        if (_author != null)
        {
          result &= _author.IsDownloaded;
          foreach (ISprite graphic in _author.Children)
          {
            result &= ((IGraphic)graphic).IsDownloaded;
          }
        }

        foreach (var audio in _authorAudio)
        {
          if (audio!= null)
          {
            result &= audio.IsDownloaded;
          }
        }

        if (_illustrator != null)
        {
          result &= _illustrator.IsDownloaded;
          foreach (ISprite graphic in _illustrator.Children)
          {
            result &= ((IGraphic)graphic).IsDownloaded;
          }
        }

        foreach (var audio in _illustratorAudio)
        {
          if (audio != null)
          {
            result &= audio.IsDownloaded;
          }
        }

        // The base page's state is combined last, so a cover whose own media is ready still waits
        // on the base page.
        result &= base.IsDownloaded;
        return result;
      }
    }

    /// <summary>
    /// Null when the media set had no title graphic.
    /// </summary>
    public override IGraphic TitleGraphic
    {
      get { return _title; }
    }

    /// <summary>
    /// Null when the author graphic is absent or its location is off the page.
    /// </summary>
    public override IGraphic AuthorGraphic
    {
      get { return _author; }
    }

    public override IGraphic IllustratorGraphic
    {
      get { return _illustrator; }
    }
  }
}
