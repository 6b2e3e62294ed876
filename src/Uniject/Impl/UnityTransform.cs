/*
 * Exposes a Unity Transform through ITransform, with nearly every member reading or writing the
 * matching Transform property or method directly. Parent is the exception: it sets Unity's parent
 * from another UnityTransform's Transform and keeps the passed wrapper, so the getter returns that
 * same object. LocalPosition and EulerAngles go through the GameObject's transform, and the
 * LocalPosition getter yields a zero vector when there is no object.
 */
using QuaviTix;
using ValneRex.Primitives;
using ValneRex.Framework;
using UnityEngine;


namespace Uniject.Impl
{
    public class UnityTransform : ComponentBase, ITransform
    {
        private readonly Transform _transform;
        private readonly GameObject _gameObject;
        /// <summary>
        /// Null until Parent is set; parenting done directly on the Unity Transform does not update
        /// it, so the getter can differ from Unity's hierarchy.
        /// </summary>
        private ITransform _actualParent;

        public UnityTransform(GameObjectBase parent, GameObject gameObject)
            : base(parent)
        {
            _transform = gameObject.transform;
            _gameObject = gameObject.gameObject;
        }

        GameObjectBase ITransform.GameObject
        {
            get { return base.GameObject; }
        }

        public Vector3 Position
        {
            get { return _transform.position; }
            set { _transform.position = value; }
        }


        public Vector3 LocalScale
        {
            get
            {
                return _transform.localScale;
            }
            set
            {
                _transform.localScale = value;
            }
        }

        public Quaternion Rotation
        {
            get { return _transform.rotation; }
            set { _transform.rotation = value; }
        }


        public Quaternion LocalRotation
        {
            get
            {
                return _transform.localRotation;
            }
            set
            {
                _transform.localRotation = value;
            }
        }


        public Vector3 Forward
        {
            get
            {
                return _transform.forward;
            }
            set
            {
                _transform.forward = value;
            }
        }

        public Vector3 Up
        {
            get
            {
                return _transform.up;
            }
            set
            {
                _transform.up = value;
            }
        }


        public ITransform Parent
        {
            get { return _actualParent; }
            set
            {
                if (_transform != null)
                {
                    // Null detaches to the scene root. Any ITransform other than a UnityTransform
                    // throws InvalidCastException here, before _actualParent changes.
                    _transform.parent = ((value)==null ? null : ((UnityTransform) value)._transform);
                    _actualParent = value;
                }
            }
        }

        public void Translate(Vector3 byVector)
        {
            _transform.Translate(byVector);
        }

		public void LookAt(Vector3 point)
		{
			_transform.LookAt(point);
		}
		
        public Vector3 TransformDirection(Vector3 dir)
        {
            return _transform.TransformDirection(dir);
        }


        public void RotateAroundLocal(Vector3 axis, float angle)
        {
            // The angle is taken in radians: 1.5708 becomes about 90 degrees, applied about the
            // world-space axis.
            _transform.Rotate(axis, angle*Mathf.Rad2Deg, Space.World);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            // The point is converted with ILPointToUnityPoint before use, while the angle is
            // passed on unconverted.
            Vector3 aWorldSpacePoint = point.ILPointToUnityPoint();
            _transform.RotateAround(aWorldSpacePoint,axis,angle);
        }
		
		public Vector3 LocalPosition
		{
			get
			{
				if ((_gameObject != null) && (_gameObject.transform != null))
				{
					return _gameObject.transform.localPosition;
				}
				// default(Vector3) is (0, 0, 0).
				return default(Vector3);
			}
			set
			{
				_gameObject.transform.localPosition = value;
			}
		}

		public Vector3 EulerAngles
		{
			get
			{
				return _gameObject.transform.eulerAngles;
			}
			set
			{
				_gameObject.transform.eulerAngles = value;
			}
			
		}
    }
}
