/*
 * Copy gives the target the origin's parent plus its position, rotation and local scale. ParentTo
 * puts the target under the origin with zero local position, identity rotation and unit scale.
 */
using UnityEngine;

namespace Lanvania.Mercury.Extensions
{
	public static class TransformExtensionMethods
	{
		public static void Copy(this Transform target, Transform origin)
		{
			target.SetParent(origin.parent);
			target.position = origin.position;
			target.rotation = origin.rotation;
			target.localScale = origin.localScale;
		}

		public static void ParentTo(this Transform target, Transform origin)
		{
			target.SetParent(origin.transform);
			target.localPosition = Vector3.zero;
			target.localRotation = Quaternion.identity;
			target.localScale = Vector3.one;
		}
	}
}
