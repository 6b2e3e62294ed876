/*
 * Attaches a MonoBehaviourHook pointing at a plain controller object. The hook goes either on a
 * given GameObject or on one shared GameObject that is created on first use and kept in a static
 * field across all factory instances.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
	public class MonoBehaviourHookFactory : IMonoBehaviourHookFactory
	{
		private static GameObject defaultGameObject;

		public MonoBehaviourHookFactory()
		{
		}

		public void Create(IMonoBehaviourHookReceiver controller)
		{
			if (defaultGameObject == null)
			{
				defaultGameObject = new GameObject("St. Mary's Home for Orphaned Controllers");
			}

			Create(controller, defaultGameObject);
		}

		public void Create(IMonoBehaviourHookReceiver controller, GameObject go)
		{
			var hook = go.AddComponent<MonoBehaviourHook>();
			hook.Receiver = controller;
		}
	}
}
