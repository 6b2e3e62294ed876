/*
 * Decides which object to launch next and from which pad. Prototype objects are never launched
 * themselves: each launch clones one. The clone joins the active list, goes to a randomly chosen
 * pad and is launched only once it reports Downloaded; when its move completes it is removed and
 * disposed. Prototypes are drawn in a shuffled order that is reshuffled after each full pass,
 * except that a correct one is forced after MaxObjectsBetweenCorrects incorrect launches in a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix.Extensions;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Primitives;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent {
    public class LaunchPadManager : ComponentBase, ILaunchPadManager {
        #region member variables
        private readonly IRandomFactory _randomFactory;
        protected readonly IList<IMovingClickableObject> _activeMovingClickableObjects = new List<IMovingClickableObject>();
        private readonly IList<ILaunchPad> _launchPads = new List<ILaunchPad>();
        private readonly bool _allTargetsAreCorrect;
        /// <summary>
        /// Static, so the run of incorrect launches is counted across all manager instances, not
        /// separately for each one.
        /// </summary>
        private static int _numIncorrectsSinceLastCorrect;
        /// <summary>
        /// Shuffled permutation of prototype indices, walked by _randomLaunchIndex.
        /// </summary>
        private List<int> _randomLaunchList;
        private int _randomLaunchIndex;
        private readonly AttachedSpriteFrequency _attachedSpriteFrequency;
        /// <summary>
        /// Records that, under FirstOnly, the first clone has already kept its attached graphic.
        /// </summary>
        private bool _playedAttachedGraphic;
        #endregion
        #region interface properties
        private IList<IMovingClickableObject> _originalMovingClickableObjects { get; set; }
        public uint MaxObjectsOnScreen { get; set; }
        public uint MaxObjectsBetweenCorrects { get; set; }
        #endregion
        #region interface methods
        public void AddLaunchPad(ILaunchPad launchPad) {
            _launchPads.Add(launchPad);
        }

        /// <summary>
        /// Returns false without launching when there are no pads or no prototypes, or when the
        /// moving count has reached MaxObjectsOnScreen. True means a clone was created; the launch
        /// itself waits for the clone's Downloaded event.
        /// </summary>
        public bool LaunchNextObject() {
            if (_launchPads.Count == 0) {
                return false;
            }
            if (_originalMovingClickableObjects.Count <= 0) {
                return false;
            }
            var randomPadIndex = _randomFactory.Next(_launchPads.Count);
            var launchPad = _launchPads[randomPadIndex];
            // Counts active objects whose IsMoving is true. Clones still downloading are not yet
            // in the active list, so they do not count toward the cap.
            var activeNonMovingObjects = _activeMovingClickableObjects.Count(activeMovingClickableObject => activeMovingClickableObject.IsMoving);
            if (activeNonMovingObjects >= MaxObjectsOnScreen) {
                return false;
            }
            IMovingClickableObject originalMovingClickableObject;
            // For example, with MaxObjectsBetweenCorrects 2, after two incorrect launches the
            // third is the first correct prototype. First throws if no prototype is correct.
            if (_numIncorrectsSinceLastCorrect >= MaxObjectsBetweenCorrects) {
                originalMovingClickableObject = _originalMovingClickableObjects.First(x => x.IsCorrect);
                _numIncorrectsSinceLastCorrect = 0;
            } else {
                // The post-increment reads the current slot, and the order is reshuffled as soon
                // as the index reaches the count. With 3 prototypes and order [2,0,1], launches
                // use 2, 0, then 1, after which a new order starts from index 0.
                var randomIndex = _randomLaunchList[_randomLaunchIndex++];
                if (_randomLaunchIndex >= _originalMovingClickableObjects.Count) {
                    _randomLaunchIndex = 0;
                    _randomLaunchList = GetRandomOrder(_originalMovingClickableObjects.Count);
                }
                originalMovingClickableObject = _originalMovingClickableObjects[randomIndex];
                if (!originalMovingClickableObject.IsCorrect) {
                    _numIncorrectsSinceLastCorrect++;
                } else {
                    _numIncorrectsSinceLastCorrect = 0;
                }
            }

            // The cast requires each prototype to be a MovingClickableObject; the clone starts
            // with the prototype's event handlers.
            var mcobject = new MovingClickableObject((MovingClickableObject)originalMovingClickableObject);
            mcobject.MoveCompleted += (sender, args) => {
                var clickableObject = sender as IMovingClickableObject;
                _activeMovingClickableObjects.Remove(clickableObject);
                clickableObject.Dispose();
            };
            // Runs once per clone, when its media is ready; launchPad is the pad picked at the
            // start of this call.
            mcobject.Downloaded += (sender, args) => {
                UpdateAttachedObject(mcobject);
                _activeMovingClickableObjects.Add(mcobject);
                launchPad.SetObjectToLaunch(mcobject);
                launchPad.Launch();
            };
            return true;
        }

        private void UpdateAttachedObject(IMovingClickableObject mcobject) {
            // Under FirstOnly, the first clone to finish downloading keeps its attached graphic.
            // Every other clone, and every clone under any other frequency, has it removed.
            if (_attachedSpriteFrequency == AttachedSpriteFrequency.FirstOnly && !_playedAttachedGraphic) {
                _playedAttachedGraphic = true;
                return;
            }
            mcobject.ClearAttachedGraphic();
        }

        public void SetLaunchObjects(IList<IMovingClickableObject> movingClickableObjects) {
            // An empty list clears the current prototypes, so LaunchNextObject returns false until
            // new ones are set.
            if (movingClickableObjects.Count <= 0) {
                _originalMovingClickableObjects.Clear();
                return;
            }
            var targetObject = movingClickableObjects.First(x => x.IsCorrect);
            foreach (var movingClickableObject in _activeMovingClickableObjects) {
                // && binds before ||. An active object stays correct if all targets count as
                // correct and it already was correct, and it is also correct when its ObjectId
                // matches the new list's first correct object. With _allTargetsAreCorrect false,
                // only the object with the matching id ends up correct.
                movingClickableObject.IsCorrect = _allTargetsAreCorrect && movingClickableObject.IsCorrect || movingClickableObject.ObjectId == targetObject.ObjectId;
            }

            _originalMovingClickableObjects.Clear();
            _originalMovingClickableObjects = movingClickableObjects;
            // Restarts the walk with a fresh permutation sized to the new list.
            _randomLaunchIndex = 0;
            _randomLaunchList = GetRandomOrder(_originalMovingClickableObjects.Count);
        }

        public void DisableAllObjects() {
            foreach (var mcobject in _activeMovingClickableObjects) {
                mcobject.HitBox.Disable();
            }
        }

        public void DisposeAllObjects() {
            foreach (var mcobject in _activeMovingClickableObjects) {
                mcobject.Dispose();
            }
            _activeMovingClickableObjects.Clear();
        }
        #endregion
        #region private methods
        /// <summary>
        /// Builds the indices 0..n-1 and shuffles them with the random factory; an n of 0 gives an
        /// empty list.
        /// </summary>
        private List<int> GetRandomOrder(int numberOfItems) {
            var order = new List<int>();
            for (var i = 0; i < numberOfItems; i++) {
                order.Add(i);
            }
            order.Shuffle(_randomFactory);
            return order;
        }
        #endregion
        #region IMonoBehaviourEvents methods
        protected override void Update() {
            if (_launchPads != null) {
                // Raised on every frame while this condition holds, not just once.
                if (_launchPads.Count > 0 && _launchPads.All(x => x.IsDownloaded)) {
                    ReadyToLaunch.RaiseEvent(this, new EventArgs());
                }
            }
        }
        #endregion
        #region events
        public event EventHandler<EventArgs> ReadyToLaunch;

        #endregion
        #region constructors
        public LaunchPadManager(GameObjectBase gameObjectBase, IRandomFactory randomFactory, IMovingClickableObjectsComponentData componentData, IList<IMovingClickableObject> originalMovingClickableObjects) : base(gameObjectBase) {
            if (gameObjectBase == null) {
                throw new ArgumentNullException("gameObjectBase");
            }
            if (randomFactory == null) {
                throw new ArgumentNullException("randomFactory");
            }
            if (componentData == null) {
                throw new ArgumentNullException("componentData");
            }
            if (originalMovingClickableObjects == null) {
                throw new ArgumentNullException("originalMovingClickableObjects");
            }
            _randomFactory = randomFactory;
            _originalMovingClickableObjects = originalMovingClickableObjects;
            MaxObjectsOnScreen = componentData.MaxObjectsOnScreen;
            MaxObjectsBetweenCorrects = componentData.MaxObjectsBetweenCorrects;
            _allTargetsAreCorrect = componentData.AllTargetsAreCorrect;
            // The initial order must exist before the first LaunchNextObject reads
            // _randomLaunchList.
            _randomLaunchList = GetRandomOrder(_originalMovingClickableObjects.Count);
            _attachedSpriteFrequency = componentData.AttachedSpriteFrequency;
        }
        #endregion
    }

    /// <summary>
    /// Exposes the active clone list for tests.
    /// </summary>
    public class LaunchPadManagerForTest : LaunchPadManager, ILaunchPadManagerForTest {
        public LaunchPadManagerForTest(GameObjectBase gameObjectBase, IRandomFactory randomFactory, IMovingClickableObjectsComponentData componentData, IList<IMovingClickableObject> originalMovingClickableObjects) : base(gameObjectBase,randomFactory, componentData, originalMovingClickableObjects) {
        }

        public IList<IMovingClickableObject> ActiveMovingClickableObjects { get { return _activeMovingClickableObjects; } }
    }
}
