/*
 * Owns the ordered list of track pieces, runs rides through them, and handles buying, selecting,
 * replacing and selling pieces in the player's track. A ride plays each piece's animations and
 * waits in a coroutine for its primary animation before moving on. It raises NewPiecePlaying at
 * each step and CompletedRiding after the last piece. Only list positions 1, 2, 4, 5 and 7 can be
 * replaced. Their piece names are kept in a five-entry array, saved under the Track key after each
 * player change and read back at Start to rebuild the track. Selection and placement state, plus a
 * shared pulser and collider, pass between SelectTrackPiece, TrackPiecePurchased and
 * PlaceNewTrackPiece.
 */
using System.Collections;
using System.Collections.Generic;
using SelvoVel;
using SelvoVel.Extensions;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Framework;
using Zenject;
using UnityEngine;
using ValneRex.Enum;

namespace Lanvania.Mercury
{
    public class MazelCoasterTrackManager : MonoBehaviour, ITrackManager
    {
        public event System.Action StartedRiding;
        public event System.Action StoppedRiding;
        /// <summary>
        /// CompletedRiding is raised only when the last piece finishes, StoppedRiding only from
        /// StopRollerCoaster.
        /// </summary>
        public event System.Action CompletedRiding;

        public event System.Action FinishedPlacingTrackPiece;
        public event System.Action NewPiecePlaying;
        /// <summary>
        /// Raised with the chosen piece as sender, or with a null sender when the selection is
        /// cleared; the sellback manager reads the piece from sender.
        /// </summary>
        public event System.EventHandler TrackPieceSelected;

        [Inject]
        public ILogger Logger { get; set; }

        [Inject]
        public IInstantiator Instantiator { get; set; }

        [Inject]
        public IPlayTrigger PlayTrigger { get; set; }

        [Inject]
        public ICoroutine Coroutine { get; set; }

        [Inject]
        public IStudentDataProvider StudentDataProvider { get; set; }

        [Inject]
        public IClickThroughDetector ClickThroughDetector { get; set; }

        [Inject]
        public IConfirmMenu SellbackConfirmationMenu { get; set; }

        [Inject("Track")]
        public IItemManager TrackItemManager { get; set; }

        [Inject]
        public IPauseButton PauseButton { get; set; }

        public ITrackPiece CurrentTrackPiece { get; private set; }

        public GameObject TrackSpawnLocator;
        ITrackPiece _trackPieceBeingPlaced;
        public GameObject DefaultTrackPiece;

        /// <summary>
        /// Index into TrackPieces of the piece now playing; reset to 0 when a ride starts or stops.
        /// </summary>
        int _iterator;
        /// <summary>
        /// _pulser is set by SelectTrackPiece and TrackPiecePurchased, _collider only by
        /// TrackPiecePurchased; PlaceNewTrackPiece stops the pulser and re-enables the collider
        /// once a placement succeeds.
        /// </summary>
        IMaterialPulser _pulser;
        Collider _collider;
        public float AnimationSpeedInjection = 2.0f;
        public float AnimationSpeed { get; private set; }
        bool _placingTrackPiece;
        bool _isPlaying;
        public bool IsPlaying { get { return _isPlaying; } }

        [SerializeField]
        public List<MazelCoasterTrackPiece> TrackPiecesInjection = new List<MazelCoasterTrackPiece>();
        public List<ITrackPiece> TrackPieces = new List<ITrackPiece>();

        //This index map holds the locations in the track array that the player can change
        int[] _replaceableMap = { 1, 2, 4, 5, 7 };
        /// <summary>
        /// Entry i holds the name of the piece at TrackPieces[_replaceableMap[i]], one entry per
        /// map slot; null entries are skipped when loading.
        /// </summary>
        string[] _trackPiecesSerializable = new string[5];
        /// <summary>
        /// Kept so StopRollerCoaster can cancel the wait for the segment currently playing.
        /// </summary>
        IEnumerator _trackCoroutine;
        ITrackPiece _selectedTrackPiece;
        public int Iterator { get { return _iterator; } }


        [PostInject]
        public void ManualInjection()
        {
            for (int i = 0; i < TrackPiecesInjection.Count; i++)
            {
                TrackPieces.Add(TrackPiecesInjection[i]);
            }

			AnimationSpeed = AnimationSpeedInjection;
            // Requires at least one injected piece; the first piece is current before any ride
            // starts.
            CurrentTrackPiece = TrackPieces[0];
        }


        // Use this for initialization
        public void Start()
        {
            PlayTrigger.PlayButtonPressed += StartRollerCoaster;
            PlayTrigger.StopButtonPressed += StopRollerCoaster;
            StudentDataProvider.OnSetValueCompleted += StudentTrackDataSaved;
            StudentDataProvider.OnGetValueCompleted += StudentTrackDataDownloaded;
            // The saved layout is applied in StudentTrackDataDownloaded.
            StudentDataProvider.GetValueAsync(StudentDataKey.Track.ToString());
      
            ClickThroughDetector.ClickCaught += ClickThroughDetected;
            SellbackConfirmationMenu.NoPressed += SellbackConfirmMenuNoPressed;
            SellbackConfirmationMenu.YesPressed += SellbackConfirmMenuYesPressed;
            PauseButton.PauseButtonPressed += PauseButtonPressed;
        }

        public void StartRollerCoaster()
        {
            _isPlaying = true;
            StartedRiding.RaiseAction();
            // Each ride starts at the first piece and raises NewPiecePlaying for it, so attached
            // characters move there before its animation plays.
            _iterator = 0;
            CurrentTrackPiece = TrackPieces[_iterator];
            NewPiecePlaying.RaiseAction();

            PlaySegmentAnim(CurrentTrackPiece);
        }

        public void StopRollerCoaster()
        {
            // Stops every piece's animations, then rewinds to the first piece and raises
            // NewPiecePlaying so the characters return to its joints.
            foreach (ITrackPiece piece in TrackPieces)
            {
                piece.StopAnimations();
            }

            _iterator = 0;
            CurrentTrackPiece = TrackPieces[_iterator];
            NewPiecePlaying.RaiseAction();

            CurrentTrackPiece.StopAnimations();
            // Stopping the stored coroutine cancels the pending move to the next piece.
            Coroutine.StopCoroutine(_trackCoroutine);

            _isPlaying = false;
            StoppedRiding.RaiseAction();
        }

        void PlaySegmentAnim(ITrackPiece trackPiece)
        {
            trackPiece.PlayAnimations(AnimationSpeed);
            // The wait is the animation length divided by speed: a 6-second animation at speed 2
            // waits 3 seconds.
            _trackCoroutine = WaitForNextSegment(trackPiece.PrimaryAnimationLength / AnimationSpeed);
            Coroutine.StartCoroutine(_trackCoroutine);
        }

        IEnumerator WaitForNextSegment(float time)
        {
            yield return new WaitForSeconds(time);

            // After the last piece _iterator equals Count, which ends the ride without starting
            // another coroutine.
            _iterator++;
            if (_iterator < TrackPieces.Count)
            {
                CurrentTrackPiece = TrackPieces[_iterator];
                NewPiecePlaying.RaiseAction();
                PlaySegmentAnim(CurrentTrackPiece);
            }
            else if (_iterator == TrackPieces.Count)
            {
                _isPlaying = false;
                CompletedRiding.RaiseAction();
            }
        }

        /// <summary>
        /// Called when a track piece on the track track_is clicked on
        /// </summary>
        /// <param name="trackPiece">Track piece.</param>
        public void SelectTrackPiece(ITrackPiece trackPiece)
        {
            // Three cases: while placing, the clicked piece is replaced; clicking the already
            // selected piece again clears the selection; otherwise the clicked piece becomes
            // selected and its pulser is stored.
            if (_placingTrackPiece)
            {
                // replace track piece that is clicked on with the one we are currently placing.
                PlaceNewTrackPiece(trackPiece, _trackPieceBeingPlaced);
            }
            else if (_selectedTrackPiece == trackPiece)
            {
                AllTrackPiecesPlaced();
            }
            else
            {
                _selectedTrackPiece = trackPiece;
                TrackPieceSelected.RaiseEvent(trackPiece, null);
                _pulser = Instantiator.GetComponent<IMaterialPulser>(trackPiece.RootTransform.gameObject);
            }
        }

        /// <summary>
        /// Called when the user buys or changes the currently selected track piece with a track piece player is about to add.
        /// </summary>
        /// <param name="trackPiece">Track piece.</param>
        public void TrackPiecePurchased(ITrackPiece trackPiece)
        {
            // Only one unplaced piece is kept at a time; buying another destroys the previous one.
            if (_trackPieceBeingPlaced != null)
            {
                _trackPieceBeingPlaced.Destroy();
            }
            _trackPieceBeingPlaced = trackPiece;
            _trackPieceBeingPlaced.ResetAnimations();

            _pulser = Instantiator.GetComponent<IMaterialPulser>(_trackPieceBeingPlaced.RootTransform.gameObject);
            if (_pulser != null)
            {
                _pulser.SetOutlineColor(Color.blue);
				_pulser.SetOutlineSize(.003f);
                _pulser.Play();
            }
            else
            {
                Logger.Error("No MaterialPulser found on " + trackPiece.Name);
            }

            // The collider stays off while the piece waits at the spawn locator.
            _collider = _trackPieceBeingPlaced.RootTransform.GetComponent<Collider>();
            if (_collider != null)
            {
                _collider.enabled = false;
            }

            // The piece waits at the spawn locator's world pose and moves to its slot only when a
            // track piece is clicked while placing.
            _trackPieceBeingPlaced.Position = TrackSpawnLocator.transform.position;
            _trackPieceBeingPlaced.Rotation = TrackSpawnLocator.transform.rotation;

            TrackPieceBeingPlaced(trackPiece);
        }

        /// <summary>
        /// removes a track piece from the world and references. Instantiates a sellable track to replace it.
        /// </summary>
        /// <param name="trackPiece">Track piece.</param>
        public void TrackPieceSold(ITrackPiece trackPiece)
        {
            // A sold piece is replaced through the same path as a purchase, with a fresh
            // DefaultTrackPiece instance taking its slot.
            GameObject newTrackPiece = Instantiator.Instantiate(DefaultTrackPiece);
            var newTrackPieceScript = Instantiator.GetComponent<ITrackPiece>(newTrackPiece);
            PlaceNewTrackPiece(trackPiece, newTrackPieceScript);
        }

        void TrackPieceBeingPlaced(ITrackPiece trackPiece)
        {
            TrackPieceSelected.RaiseEvent(trackPiece, null);
            _placingTrackPiece = true;
        }

        /// <summary>
        /// Replaces a track piece in the track with a new one.
        /// </summary>
        void PlaceNewTrackPiece(ITrackPiece oldPiece, ITrackPiece newPiece, bool initializing = false)
        {
            // arrayIndex is the piece's place in the ride order and dataArrayIndex its slot in the
            // saved names; for example a piece at index 5 maps to slot 3, while pieces at 0, 3 and
            // 6 are not in the map and are left untouched.
            int arrayIndex = TrackPieces.IndexOf(oldPiece);
            int dataArrayIndex = _replaceableMap.IndexOf(x => x == arrayIndex, 0);

            // Check that the track piece targeted is not a permanent piece
            if (arrayIndex != -1 && dataArrayIndex != -1)
            {
                // Set the new Pieces information to the old pieces information
                newPiece.Position = oldPiece.Position;
                newPiece.Rotation = oldPiece.Rotation;
                // The new piece is reparented only when the old one had a parent, keeping it in
                // the same hierarchy.
                if (oldPiece.RootTransform.parent != null)
                    newPiece.RootTransform.parent = oldPiece.RootTransform.parent;

                // Destroy the old piece
                oldPiece.Destroy();

                // Stop the current pulser
                if (_pulser != null)
                {
                    _pulser.Stop();
                }

                // Re-enable there collider in the scene
                if (_collider != null)
                {
                    _collider.enabled = true;
                }

                // Place the new script piece in the track piece array for track simulation
                TrackPieces[arrayIndex] = newPiece;
                _trackPiecesSerializable[dataArrayIndex] = newPiece.Name;
                // During loading the layout is not saved back and the selection is not cleared;
                // player changes save the whole five-name array.
                if (!initializing)
                {
                    AllTrackPiecesPlaced();
                    StudentDataProvider.SetValueAsync(StudentDataKey.Track.ToString(), _trackPiecesSerializable);
                }
                _trackPieceBeingPlaced = null;
            }
        }

        /// <summary>
        /// Clears the selection and leaves placing mode, telling listeners through
        /// FinishedPlacingTrackPiece.
        /// </summary>
        public void AllTrackPiecesPlaced()
        {
            _selectedTrackPiece = null;
            FinishedPlacingTrackPiece.RaiseAction();
            _placingTrackPiece = false;
        }

        void ClickThroughDetected()
        {
            // Clicks that miss every piece clear the selection, except while placing or riding.
            if (!_placingTrackPiece && !_isPlaying)
            {
                TrackPieceSelected.Invoke(null, null);
                AllTrackPiecesPlaced();
            }
        }

        void SellbackConfirmMenuNoPressed()
        {
            // Cancelling the sell menu clears the selection unless a bought piece is waiting to be
            // placed.
            if (!_placingTrackPiece)
            {
                TrackPieceSelected.Invoke(null, null);
                AllTrackPiecesPlaced();
            }
        }

        void SellbackConfirmMenuYesPressed()
        {
            // After Yes the selection and placing mode are cleared whatever the placing state.
            TrackPieceSelected.Invoke(null, null);
            AllTrackPiecesPlaced();
        }

        void PauseButtonPressed()
        {
            // Pausing always clears the selection and placing mode.
            TrackPieceSelected.Invoke(null, null);
            AllTrackPiecesPlaced();
        }

        private void StudentTrackDataSaved(object sender, StudentDataProviderEventArgs e)
        {
            if (!e.Success)
                Logger.Error("Unable to save student " + e.Key + " information.");
            else
                Logger.Debug("Successfully saved student " + e.Key + " information!");
        }

        private void StudentTrackDataDownloaded(object sender, StudentDataProviderEventArgs e)
        {
            if (e.Success)
            {
                // Entry i of the saved array goes to track index _replaceableMap[i]; for example
                // entry 2 replaces the piece at index 4.
                string[] studentsTrackPieces = e.GetValue<string[]>();
                if (studentsTrackPieces != null)
                {
                    var itemDataList = TrackItemManager.FetchAllData();
                    for (int i = 0; i < studentsTrackPieces.Length; i++)
                    {
                        if (studentsTrackPieces[i] == null)
                            continue;

                        // A saved name matches either the item's Name or its prefab's name;
                        // unknown names are skipped.
                        var data = itemDataList.Find(x => x.Name == studentsTrackPieces[i] || (x.Prefab != null && x.Prefab.name == studentsTrackPieces[i]));
                        if (data == null)
                            continue;
            
                        GameObject newTrackPiece = data.Prefab;
                        if (newTrackPiece != null)
                        {
                            var newTrackPieceObj = Instantiator.Instantiate(newTrackPiece);
                            var newTrackPieceScript = Instantiator.GetComponent<ITrackPiece>(newTrackPieceObj);
                            var trackPieceIndex = _replaceableMap[i];
                            // initializing is true, so rebuilding the saved track does not save it
                            // again or clear the selection.
                            PlaceNewTrackPiece(TrackPieces[trackPieceIndex], newTrackPieceScript, true);
                        }
                    }
                }
            }
        }
    }
}
