/*
 * Loads assets from Unity's Resources folders by path and wraps them in the framework's interface
 * types. It also builds textures from raw image bytes and instantiates prefabs as wrapped game
 * objects. Missing assets are handled per method: some throw, and others pass a null asset into
 * the wrapper.
 */
using System;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityResourceLoader : IResourceLoader
	{
		private readonly UnityComponentProvider _unityComponentProvider;

		public UnityResourceLoader(UnityComponentProvider unityComponentProvider)
		{
			_unityComponentProvider = unityComponentProvider;
		}

		public IAudioClip LoadClip(string path)
		{
			// The direct cast throws InvalidCastException when the asset at the path exists but
			// isn't an AudioClip.
			UnityAudioClip audioClip = new UnityAudioClip((AudioClip)Resources.Load(path), true);
			
			if (audioClip == null)
			{
				throw new NullReferenceException();
			}
            
			return audioClip;
		}

		public IMaterial LoadMaterial(string path)
		{
			Material material = (Material)Resources.Load(path);

			return new UnityMaterial(material);
		}

		public ITextAsset LoadTextAsset(string path)
		{
			// 'as' yields null for a missing or non-text asset; UnityTextAsset then reports null
			// bytes and empty text.
			TextAsset textAsset = Resources.Load(path) as TextAsset;

			return new UnityTextAsset(textAsset);
		}

		public GameObjectBase Instantiate(string path)
		{
			// Instantiates a clone of the loaded prefab, so each call returns a separate object
			// wrapped with the shared component provider.
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));

			return new UnityGameObject(gameObject, _unityComponentProvider, false);
		}

		public T LoadResource<T>(string path) where T : class
		{
			// Casting through object allows any class type to be requested; an asset of another
			// type throws InvalidCastException.
			return (T)(object)Resources.Load(path);
		}

		public IFont LoadFont(string fontPath)
		{
			return new UnityFont((Font)Resources.Load(fontPath));
		}


		public ITexture2D LoadTexture2D(string texturePath)
		{
			// Ownership is not taken, so disposing the wrapper leaves the shared resource asset
			// undestroyed.
			return new UnityTexture2D(Resources.Load(texturePath) as Texture2D, false);
		}

		public ITexture2D LoadTexture2D(byte[] bytes)
		{
			// The 512x512 size is only a placeholder: LoadImage resizes the texture to the decoded
			// image, and the wrapper owns it.
			Texture2D texture = new Texture2D(512, 512, TextureFormat.ARGB32, false);
			texture.LoadImage(bytes);

			return new UnityTexture2D(texture);
		}

		public IMovieTexture LoadMovie(string path)
		{
			MovieTexture movieTexture = Resources.Load(path) as MovieTexture;

			// Unity's bool conversion treats a missing or destroyed object as false.
			if (!movieTexture)
			{
				throw new Exception("Can't find movie " + path);
			}

			return new UnityMovieTexture(movieTexture, movieTexture.audioClip, false, true);
		}
    }
}
