/*
 * Turns its transform 2 degrees about its local up axis on each SpinLeft or SpinRight call; Reset
 * returns it to the local rotation saved at Start.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
	public class Spinnable : MonoBehaviour, ISpinnable
	{
		private const float _rotationSpeed = 2f;
		private Quaternion _defaultRotation;
	
		public Spinnable()
		{}
	
		public void Start()
		{
            _defaultRotation = transform.localRotation;
		}
	
		public void SpinRight()
		{
			transform.Rotate( Vector3.up, -_rotationSpeed );
		}
		
		public void SpinLeft()
		{
			transform.Rotate( Vector3.up, _rotationSpeed );
		}

		public void Reset()
		{
			// Before Start the stored value is the all-zero default, so Reset does nothing.
			if ( _defaultRotation.Equals( default( Quaternion ) ) )
				return;
			transform.localRotation = _defaultRotation;
		}
	}
}
