/*
 * Plays a frame animation described by JSON on a mesh and can play one sound at a set frame. Calls
 * must run in order: InitializeAnimationInfo fills the shared _animInfo, then
 * InitializeAnimationAudio reads its Sounds list and InitializeAnimation builds the AnimationMesh
 * from it. After that a caller drives playback by passing each frame number to Update and
 * PlayAudio. Update, the scale properties and FlipHorizontally all go to the mesh, so they need
 * InitializeAnimation first.
 */
using ValneRex.Framework;
using ValneRex.Primitives;
using Newtonsoft.Json;
using SelnoBex;
using Uniject;
using Uniject.ActivityFramework;
using UnityEngine;

namespace Uniject.Impl {
    /// <summary>
    /// Controller that plays a frame animation on a mesh, with an optional sound
    /// </summary>
    public class UnityAnimationController : UnityImageController, IAnimationController {

        private AnimationMesh _animationMesh;
        private BelrirenAnimationInfo _animInfo;

        // audio
        private IAudioSource _audioSource;
        private IAudioClip _audioClip;
        private int _soundStartFrame;

        public UnityAnimationController(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger) : base(gameObjectFactory, tween, logger) {
            _animInfo = new BelrirenAnimationInfo();
        }

        private bool _hasAudio {
            get { return _audioClip != null && _audioSource != null; }
        }

        public void InitializeAnimationInfo(string json) {
            _animInfo = JsonConvert.DeserializeObject<BelrirenAnimationInfo>(json);
        }

        public void InitializeAnimationAudio(IAudioClip audioClip) {
            // Audio is set up only when a clip is given and the info lists at least one sound, and
            // only the first sound's StartFrame is used. The audio source is fetched once and
            // reused on later calls.
            if (audioClip != null && _animInfo.Sounds != null && _animInfo.Sounds.Count > 0) {
                if (_audioSource == null) {
                    _audioSource = GameObject.Component<IAudioSource>();
                }
                _audioClip = audioClip;
                _audioSource.Clip = _audioClip;
                _soundStartFrame = _animInfo.Sounds[0].StartFrame;
            }
        }

        public void InitializeAnimation() {
            _animationMesh = new AnimationMesh(GameObject, _animInfo);
        }

        public double FrameRate {
            get { return _animInfo.FrameRate; }
        }

        public int TotalFrames {
            get { return _animInfo.Frames.Count; }
        }

        public int Update(int frameNum) {
            return _animationMesh.UpdateMesh(frameNum);
        }

        public void PlayAudio(int frameNum) {
            // Plays only on an exact match, so a caller that skips the start frame, for example
            // jumping from frame 4 to 6 when the sound starts at 5, gets no sound.
            if (_hasAudio && frameNum == _soundStartFrame) {
                _audioSource.Play();
            }
        }

        public double VerticalScale {
            get { return _animationMesh.VerticalScale; }
            set { _animationMesh.VerticalScale = value; }
        }

        public double HorizontalScale {
            get { return _animationMesh.HorizontalScale; }
            set { _animationMesh.HorizontalScale = value; }
        }

        public override float ActualWidth {
            get { return _animInfo.Width; }
        }

        public override float ActualHeight {
            get { return _animInfo.Height; }
        }
        
        public override Vector3 Center {
            get {
                // Returns the middle of the scaled animation, taking the transform position as one
                // corner: position (10, 20, 0), width 100 with HorizontalScale 2 and height 50
                // with VerticalScale 1 gives (110, 45, 0).
                Vector3 pos = GameObject.Transform.Position;
                return new Vector3(
                    pos.x + (float)(ActualWidth * HorizontalScale) / 2,
                    pos.y + (float)(ActualHeight * VerticalScale) / 2,
                    pos.z);
            }
        }

        public override void FlipHorizontally() {
            _animationMesh.FlipHorizontally();
        }

        public override void Dispose() {
            // The clip given to InitializeAnimationAudio is disposed here, so this controller owns
            // it.
            if (_audioClip != null) {
                _audioClip.Dispose();
            }

            if (_animationMesh != null) {
                _animationMesh.Dispose();
            }

            base.Dispose();
        }
    }
}
