using System;
using ValneRex.Primitives;

namespace Uniject.Impl
{
	/// <summary>
	/// Sound channel.
	/// </summary>
	public class UnitySoundChannel : IDisposable, ISoundChannel
    {
        private readonly GameObjectBase _gameObject;
        private bool _disposed;

        public UnitySoundChannel(GameObjectBase gameObject, ILayerMask layerMask, string name)
        {
            _gameObject = gameObject;
            _gameObject.Name = "Audio_" + name;
            // Uses the built-in "Ignore Raycast" layer so raycasts pass through the audio object.
            _gameObject.Layer = layerMask.NameToLayer("Ignore Raycast");
            AudioSource = gameObject.Component<IAudioSource>();
        }

		/// <summary>
		/// Audio source.
		/// </summary>
		/// <value>The audio source.</value>
		public IAudioSource AudioSource { get; private set; }

        protected virtual void Dispose (bool disposing)
        {
            // A second Dispose returns here, so the object is destroyed at most once.
            if (_disposed) return;
            
            // The object is destroyed only when disposing is true.
            if (disposing)
            {
                _gameObject.Destroy(0f);
            }
            _disposed = true;
        }

		/// <summary>
		/// Destroys the game object and suppresses finalization of this object.
		/// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	}
}
