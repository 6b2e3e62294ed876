/*
 * Represents one answer in an assessment item, optionally with a radio or check selector button
 * drawn beside its media. The constructor creates the button, starts its download and registers a
 * wait event for it. Each Update lets the base item progress, then waits for the base content and
 * every registered download to finish, and then runs Layout once. Layout puts the button at the
 * left, shifts the media right by the button width plus BufferSize, centres the button vertically
 * on the text or media, and widens the container. Select and Unselect switch the button between
 * its depressed and normal look.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ValneRex.Components.CommonData;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.CommonData
{
    public class Answer : AssessmentItem, IAnswer
    {
        public readonly SelectorButtonType _selectorButtonType;
        /// <summary>
        /// Holds one entry for each sprite passed to DownloadSprite. IsDownloaded requires every
        /// entry to report IsFinished, and Update waits until no entry reports not IsDownloaded.
        /// </summary>
        private readonly List<DownloadWaitEvent> _downloadWaitEvents = new List<DownloadWaitEvent>();
        /// <summary>
        /// Set at the end of the constructor and cleared by Update once every wait event reports
        /// IsDownloaded, so that check repeats only until it first passes.
        /// </summary>
        private bool _downloadingMedia;

        protected readonly IButtonSprite SelectorButton;

        private bool _isSelected;
        /// <summary>
        /// Starts true and is set again by each DownloadSprite call. Layout clears it, and
        /// IsLayoutCompleted stays false while it is set.
        /// </summary>
        private bool _isLayoutNeeded = true;
        private bool _isLayoutCompleted;
        /// <summary>
        /// Guards the download checks and the Layout call inside Update.
        /// </summary>
        private readonly object _lockObject = new object();

        public Answer(
            GameObjectBase gameObject,
            IMediaSet mediaSet,
            IAudioFactory audioFactory,
            IRectangleFactory rectangleFactory,
            IGraphicFactory graphicFactory,
            IAnimationFactory animationFactory,
            ITextFactory textFactory,
            IButtonFactory buttonFactory,
            IAnswerData data,
            ITextFormattingData textFormattingData,
            [Optional, DefaultParameterValue(null)]ITextFormattingData additionalTextFormattingData,
            [Optional, DefaultParameterValue(null)]ISprite parent,
            [Optional, DefaultParameterValue(SelectorButtonType.None)] SelectorButtonType selectorButtonType)
            : base(
                gameObject,
                mediaSet,
                audioFactory,
                rectangleFactory,
                graphicFactory,
                animationFactory,
                textFactory,
                data,
                textFormattingData,
                additionalTextFormattingData,
                parent
                )
        {
            _selectorButtonType = selectorButtonType;
            IsCorrect = data.IsCorrect;
            // With None no button is created, SelectorButton stays null, and the other members
            // skip every use of it.
            if (_selectorButtonType != SelectorButtonType.None)
            {
                // Radio keeps these defaults unchanged, while Check replaces them and leaves the
                // normal-state resource null.
                string buttonResourceDepressed = "radioButton";
                string buttonResourceNormal = "radioButtonGray";
                string buttonResourceSelected = "radioButtonSelected";
                switch (selectorButtonType)
                {
                    case SelectorButtonType.Radio:
                        break;
                    case SelectorButtonType.Check:
                        buttonResourceDepressed = "Checkbox";
                        buttonResourceNormal = null;
                        buttonResourceSelected = "CheckboxSelected";
                        break;
                    default:
                        // Any value other than None, Radio or Check is rejected here.
                        throw new ArgumentOutOfRangeException(string.Format("SelectorButtonType of {0} is not supported.", selectorButtonType));
                }
                SelectorButton = buttonFactory.Create(mediaSet, buttonResourceDepressed, buttonResourceNormal, buttonResourceSelected, Container);
                DownloadSprite(SelectorButton);
            }
            // Set for every button type. With None the wait-event list is empty, so Update clears
            // this flag on its first pass after the base content downloads.
            _downloadingMedia = true;
        }

        public bool IsCorrect { get; private set; }

        public override bool IsDownloaded
        {
            get
            {
                // While disposing, the answer reports itself as downloaded so that nothing keeps
                // waiting on it.
                if (Disposing) { return true; }

                bool isDownloaded = true;
                // With no registered downloads, which is the case when there is no selector
                // button, only the base result counts.
                if (_downloadWaitEvents.Count > 0)
                {
                    isDownloaded &= _downloadWaitEvents.All(downloadWaitEvent => downloadWaitEvent.IsFinished);
                }
                isDownloaded &= base.IsDownloaded;
                return isDownloaded;
            }
        }

        public override bool IsLayoutCompleted
        {
            // All three must hold: the base layout is done, this class's Layout has run, and no
            // download was registered after it.
            get { return base.IsLayoutCompleted && _isLayoutCompleted && !_isLayoutNeeded; }
        }

        protected override void Update()
        {
            if (Disposing || IsLayoutCompleted)
            {
                return;
            }

            base.Update();

            // The base content must finish downloading before this class checks its own wait
            // events.
            if (!base.IsDownloaded)
            {
                return;
            }

            lock (_lockObject)
            {
                if (_downloadingMedia)
                {
                    // Any wait event that is not yet IsDownloaded puts off the rest of the work to
                    // a later Update.
                    if (_downloadWaitEvents != null && _downloadWaitEvents.Any(downloadWaitEvent => !downloadWaitEvent.IsDownloaded))
                    {
                        return;
                    }

                    _downloadingMedia = false;
                }

                // IsDownloaded also requires each wait event's IsFinished, which is checked
                // separately from IsDownloaded.
                if (!IsDownloaded)
                {
                    return;
                }

                // Runs once, because Layout sets _isLayoutCompleted and later frames then return
                // at the top through IsLayoutCompleted.
                if (!_isLayoutCompleted)
                {
                    Layout();
                }
            }
        }

        /// <summary>
        /// Starts the download and tracks it, so that IsDownloaded and Update wait for it, and
        /// marks the layout as needed again.
        /// </summary>
        private void DownloadSprite(IDownloadable itemToDownload)
        {
            itemToDownload.Download();
            _downloadWaitEvents.Add(new DownloadWaitEvent(itemToDownload));
            _isLayoutNeeded = true;
        }

        public override void Layout()
        {
            // A direct call made before the downloads finish throws. Update calls Layout only
            // after IsDownloaded is true.
            if (!IsDownloaded)
            {
                throw new InvalidOperationException("Cannot call Layout if the sprites for the Answer are not downloaded first");
            }

            _isLayoutNeeded = false;

            // The base lays out the contents first. The button placement below reads the Text and
            // MediaContainer positions and sizes that this step produces.
            base.Layout();

            if (_selectorButtonType != SelectorButtonType.None)
            {
                //selector button no longer determines location of media container
                SelectorButton.Location = QuaviTix.Point.Origin;

                // adding a buffer to move the media container to the right, creating space for the selector button
                double buttonStretcher = SelectorButton.Width + BufferSize;

                // For example, with a 40-wide button and a BufferSize of 10, the media would start
                // at x = 50.
                MediaContainer.Location = new QuaviTix.Point(buttonStretcher, 0);

                //this will make sure the selector button is always centered in the answer container
                double fromTop;
                if (Text != null)
                {
                    // Example: text at y 20 with height 60 and a 30-high button gives fromTop = 20
                    // + 30 - 15 = 35, so the middle of the button lines up with the middle of the
                    // text at y 50.
                    fromTop = Text.Location.Y + (Text.Height / 2) - (SelectorButton.Height / 2);
                }
                else
                {
                    // Without text, the vertical middle of the media container is used instead.
                    // Its Y is 0 after the placement above.
                    fromTop = MediaContainer.Location.Y + (MediaContainer.Height / 2) - (SelectorButton.Height / 2);
                }
                SelectorButton.Location = new QuaviTix.Point(0, fromTop);

                //account for the space not currently accounted for by the media container (which isn't added to the container width/height)
                Container.Width += SelectorButton.Width + BufferSize;
                //if we're using the button as our tallest element, adjust appropriately
                if (SelectorButton.Height > Container.Height)
                {
                    Container.Height = SelectorButton.Height;
                }
            }

            // The container is enabled only after all positions and sizes have been set.
            Container.Enable();

            _isLayoutCompleted = true;
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            // Only subclasses set this directly, and outside callers use Select or Unselect. With
            // a selector button, the selected state shows the depressed image and the unselected
            // state shows the normal image.
            protected set
            {
                _isSelected = value;
                if (_selectorButtonType != SelectorButtonType.None)
                {
                    if (_isSelected) { SelectorButton.ShowDepressed(); }
                    else { SelectorButton.ShowNormal(); }
                }
            }
        }

        public void Select()
        {
            IsSelected = true;
        }

        public void Unselect()
        {
            IsSelected = false;
        }

        public IRectangleSprite TestMediaContainer
        {
            get { return MediaContainer; }
        }

        /// <summary>
        /// Returns null when the answer was built with SelectorButtonType.None.
        /// </summary>
        public IButtonSprite TestSelectorButton
        {
            get { return SelectorButton; }
        }
    }
}
