/*
 * Exposes Unity's frame delta, real time since startup and time scale through ITime by reading
 * UnityEngine.Time directly.
 */
using ValneRex.Primitives;

namespace Uniject.Impl
{
	public class UnityTime : ITime
	{
		public UnityTime ()
		{
		}

		public float DeltaTime {
			get {
				return UnityEngine.Time.deltaTime;
			}
		}

		public float RealtimeSinceStartup {
			get {
				return UnityEngine.Time.realtimeSinceStartup;
			}
		}

		public float TimeScale {
			get {
				return UnityEngine.Time.timeScale;
			}
			// Sets the static engine value, so every reader of Time.timeScale sees the change.
			set {
				UnityEngine.Time.timeScale = value;
			}
		}
	}
}
