/*
 * Creates a new instance of the UI root prefab from the asset loader on every call.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
	public class UIRootFactory : IUIRootFactory
	{
		IAssetLoader _assetLoader;

		public UIRootFactory(IAssetLoader assetLoader)
		{
			_assetLoader = assetLoader;
		}

		public GameObject Create()
		{
			return Object.Instantiate(_assetLoader.UIRootPrefab);
		}
	}
}
