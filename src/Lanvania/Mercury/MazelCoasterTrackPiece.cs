using Lanvania.Mercury.Utility;
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// One piece of the coaster track. Its primary animation carries the cart along it; clicking
    /// the piece selects it on the track manager, and selling it hands it back to the track
    /// manager for a default piece.
    /// </summary>
    public class MazelCoasterTrackPiece : MonoBehaviour, ITrackPiece, ISellable
    {
        [Inject]
        private ITrackManager _trackManager = null;

        [SerializeField]
        private Transform _cartJoint = null;
        [SerializeField]
        private Transform _mazelJoint = null;
        [SerializeField]
        private Transform _cartCameraJoint = null;
        [SerializeField]
        private AudioClip _audioClip = null;
        [SerializeField]
        private int _price = 0;

        protected Animation _primaryAnimation;

        public virtual void Start()
        {
            _primaryAnimation = GetComponent<Animation>();
        }

        /// <summary>
        /// The prefab's name, without the "(Clone)" Unity adds to copies.
        /// </summary>
        public string Name
        {
            get { return name.Replace("(Clone)", string.Empty); }
        }

        public float PrimaryAnimationLength
        {
            get { return _primaryAnimation.clip.length; }
        }

        public Transform RootTransform
        {
            get { return transform; }
        }

        public Transform CartJoint
        {
            get { return _cartJoint; }
        }

        public Transform MazelJoint
        {
            get { return _mazelJoint; }
        }

        public Transform CartCameraJoint
        {
            get { return _cartCameraJoint; }
        }

        public Vector3 Position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion Rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public AudioClip AudioClip
        {
            get { return _audioClip; }
        }

        public int Price
        {
            get { return _price; }
        }

        public void PlayAnimations(float speed)
        {
            _primaryAnimation[_primaryAnimation.clip.name].speed = speed;
            _primaryAnimation.Play();
        }

        public void ResetAnimations()
        {
            _primaryAnimation[_primaryAnimation.clip.name].time = 0;
        }

        public void StopAnimations()
        {
            _primaryAnimation.Stop();
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void Sold()
        {
            _trackManager.TrackPieceSold(this);
        }

        /// <summary>
        /// Clicks over the UI are left to the UI.
        /// </summary>
        public void OnMouseUpAsButton()
        {
            if (Utilities.InputOverUI())
                return;

            _trackManager.SelectTrackPiece(this);
        }
    }
}
