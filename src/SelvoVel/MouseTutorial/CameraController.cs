/*
 * Moves an orthographic camera from the position and size it has at Start toward OutPosition and
 * OutOrthographicSize. EaseOut starts a glide in Update, while JumpOut sets the end state at once;
 * both need Start to have cached the camera first.
 */
using UnityEngine;

namespace SelvoVel.MouseTutorial
{
    public class CameraController : MonoBehaviour
    {
        private bool _moving = false;
        Camera _camera;

        public Transform OutPosition;
        public float OutOrthographicSize;
        
        private float _startOrthographicSize;
        private Vector3 _startPosition;

        void Start()
        {
            _camera = GetComponent<Camera>();

            _startOrthographicSize = _camera.orthographicSize;
            _startPosition = _camera.transform.position;
        }

        public void EaseOut()
        {
            _moving = true;
        }

        public void JumpOut()
        {
            transform.position = OutPosition.position;
            _camera.orthographicSize = OutOrthographicSize;
        }

        void Update()
        {
            if (_moving)
            {
                // Each frame covers 5.5% of the remaining distance, so the first frame reaches
                // 0.055 of the path and the size moves 5.5% of the way to OutOrthographicSize.
                transform.position = Vector3.Lerp(transform.position, OutPosition.position, .055f);
                float remaining = (transform.position - _startPosition).magnitude / (OutPosition.position - _startPosition).magnitude;
                _camera.orthographicSize = (OutOrthographicSize - _startOrthographicSize) * remaining + _startOrthographicSize;
            
                // The exponential approach never lands exactly, so at 99.9% JumpOut snaps to the
                // end and stops.
                if (remaining > .999f)
                {
                    _moving = false;
                    JumpOut();
                }
            }
        }
    }
}
