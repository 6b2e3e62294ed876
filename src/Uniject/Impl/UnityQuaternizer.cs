/*
 * Turns a scalar rotation into a rotation about the Z axis only: 0 gives 360 degrees, 1 gives
 * about 302.7.
 */
using System;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityQuaternizer : IQuaternizer
	{
		#region IQuaternizer implementation

		public Quaternion RotationToAngle (double rotation)
		{
			return Quaternion.Euler (0, 0, Convert.ToSingle (360 - 57.29578f * rotation));
		}
		#endregion
	}
}
