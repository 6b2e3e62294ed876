/*
 * Returns the receiver of the first MonoBehaviourHook on a GameObject whose receiver is of the
 * requested type. If none matches, it returns default, which is null for reference types.
 */
using UnityEngine;

namespace Lanvania.Mercury.Extensions
{
	public static class GameObjectExtensionMethods
	{
		public static T GetHookReceiver<T>(this GameObject gameObject) where T : IMonoBehaviourHookReceiver
		{
			var hooks = gameObject.GetComponents<MonoBehaviourHook>();
			for (int i = 0; i < hooks.Length; ++i)
			{
				if (hooks[i].Receiver is T)
				{
					return (T)hooks[i].Receiver;
				}
			}

			return default(T);
		}
	}
}
