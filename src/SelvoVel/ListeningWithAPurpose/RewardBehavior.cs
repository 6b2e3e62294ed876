/*
 * A base Unity component that eases its object's position and Euler rotation toward targets over a
 * given time. Each Start call records the current transform, resets the elapsed time and sets a
 * flag, and Update then advances each flagged tween every frame. Neither tween clears its own
 * flag: each keeps writing the target until StopMove or StopRotate is called.
 */
using UnityEngine;

namespace SelvoVel.ListeningWithAPurpose
{
	internal abstract class RewardBehavior : MonoBehaviour
	{
		private Vector3 _moveTarget;
		private Vector3 _moveStart;
		private Vector3 _rotateTarget;
		private Vector3 _rotateStart;
		private float _moveTimeTotal;
		private float _moveTimeCurr;
		private float _rotateTimeTotal;
		private float _rotateTimeCurr;
		private bool _moving = false;
		private bool _rotating = false;


		public abstract void StartRewardAnimation(float seconds);
		protected virtual void Update()
		{
			if (_moving)
				Move();
			if (_rotating)
				Rotate();
		}

		/// <summary>
		/// The factor multiplies the current scale, so two calls with 2 give four times the size.
		/// </summary>
		public void Resize(float factor)
		{
			transform.localScale = factor * transform.localScale;
		}

		#region Movement

		public virtual void StartMove(float x, float y, float z, float seconds)
		{
			_moveTarget = new Vector3(x, y, z);
			_moveStart = transform.position;
			_moveTimeTotal = seconds;
			_moveTimeCurr = 0;
			_moving = true;
		}

		public virtual void StartMove(Vector3 pos, float seconds)
		{
			StartMove(pos.x, pos.y, pos.z, seconds);
		}

		public virtual void StopMove(bool setToTarget = true)
		{
			_moving = false;

			if (setToTarget)
				transform.position = _moveTarget;
		}

		private void Move()
		{
			_moveTimeCurr += Time.deltaTime;
			// For example, with 2 s total and 0.5 s elapsed, progress is 0.25, and easing turns
			// that into about 0.146 of the way.
			var progress = Mathf.Clamp01(_moveTimeCurr / _moveTimeTotal);
			transform.position = Vector3.Lerp(_moveStart, _moveTarget, SineEaseInOut(progress));
		}

		#endregion

		#region Rotation

		public virtual void StartRotate(Vector3 target, float seconds)
		{
			_rotateTarget = target;
			_rotateStart = transform.rotation.eulerAngles;
			_rotateTimeTotal = seconds;
			_rotateTimeCurr = 0;
			_rotating = true;
		}

		public virtual void StopRotate(bool setToTarget = true)
		{
			_rotating = false;

			if (setToTarget)
				transform.rotation = Quaternion.Euler(_rotateTarget);
		}

		private void Rotate()
		{
			_rotateTimeCurr += Time.deltaTime;
			var progress = Mathf.Clamp01(_rotateTimeCurr / _rotateTimeTotal);
			// This interpolates the Euler angles one component at a time, not by the shortest arc,
			// so going from 350 to 10 degrees sweeps back through 180.
			transform.rotation = Quaternion.Euler(Vector3.Lerp(_rotateStart, _rotateTarget, SineEaseInOut(progress)));
		}

		#endregion

		#region Easing

		/// <summary>
		/// Maps 0 to 0, 0.5 to 0.5 and 1 to 1, and changes slowly at both ends. Input outside 0..1
		/// is not clamped here.
		/// </summary>
		public static float SineEaseInOut(float t)
		{
			return 0.5f - Mathf.Cos(t * Mathf.PI) / 2;
		}

		#endregion
	}
}
