/*
 * Wraps the game object's MediaPlayerCtrl, reusing an existing one or adding a new one. It points
 * the controller's target material list at that same game object and then exposes the controller.
 */
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class MobileVideoControl : ComponentBase
	{
		MediaPlayerCtrl _mediaPlayerCtrl;
		
		public MobileVideoControl (GameObjectBase parent, GameObject gameObject) : base(parent)
		{			
			_mediaPlayerCtrl = gameObject.GetComponent<MediaPlayerCtrl>();
			if(_mediaPlayerCtrl == null)
			{
				_mediaPlayerCtrl = gameObject.AddComponent<MediaPlayerCtrl>();
			}	
			
					_mediaPlayerCtrl.m_TargetMaterial = new GameObject[]{gameObject};
		}
		
		public MediaPlayerCtrl MediaPlayerCtrl
		{
			get{ return _mediaPlayerCtrl; }
		}
	}
}
