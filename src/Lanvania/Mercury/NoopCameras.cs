/*
 * Camera set in which only Main is filled: it builds a UnityCamera with "SceneCamera" on first
 * read and reuses it, while the other cameras stay null.
 */
using ValneRex;
using ValneRex.Primitives;
using Uniject;

namespace Lanvania.Mercury
{
	public class NoopCameras : ICameras
	{
		private ICamera _main;
		
		public NoopCameras()
		{
		}

		public ICamera Main
		{ 
			get { return _main ?? (_main = new UnityCamera("SceneCamera")); }
			private set { _main = value; }
		}

		public ICamera Camera2D { get; private set; }
		public ICamera CameraUI { get; private set; }
		public ICamera CameraOverlayScreen { get; private set; }
	}
}
