/*
 * A scene whose content is fetched first. The constructor registers the scene with the disposer
 * and starts the loader, and the Unity scene load begins when the loader reports completion.
 */
using QuaviTix;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using Uniject;

namespace SelvoVel.Media
{
	public class StreamedScene : Scene
	{
		public StreamedScene
		(
			string mediaName,
			IMediaElementLoader mediaElementLoader,
			IStateManager stateManager,
			ILogger logger,
            IStreamedSceneDisposer sceneDisposer
		)
			: base(mediaName, stateManager, logger)
		{
		    sceneDisposer.SceneToDispose(this);
			MediaElementLoader = mediaElementLoader;
			// Subscribing before Load means a completion raised during Load still starts the scene
			// load.
			MediaElementLoader.LoadCompleted += DownloadCompleted;
			MediaElementLoader.Load();
		}

		private void DownloadCompleted(object sender, MediaLoadCompletedEventArgs e)
		{
			Load(true);
		}
	}
}
