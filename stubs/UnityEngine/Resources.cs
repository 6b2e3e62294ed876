// Stand-in for Unity 5's UnityEngine.Resources: loads assets from the nearest folder named "Resources" (text files as TextAsset; other media as blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Resources
    {
        /// <summary>
        /// The kind of asset each file extension gives.
        /// </summary>
        private static readonly Dictionary<string, Type> _assetTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { ".txt", typeof(TextAsset) }, { ".json", typeof(TextAsset) }, { ".xml", typeof(TextAsset) }, { ".bytes", typeof(TextAsset) },
            { ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) },
            { ".wav", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) },
            { ".ogv", typeof(MovieTexture) }, { ".mat", typeof(Material) }, { ".ttf", typeof(Font) }, { ".prefab", typeof(GameObject) }
        };

        private static string _folder;

        /// <summary>
        /// The first "Resources" folder found walking up from the current directory, then from the
        /// program's directory; null if there is none.
        /// </summary>
        private static string Folder
        {
            get
            {
                if (_folder == null)
                {
                    foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    {
                        for (var directory = new DirectoryInfo(start); directory != null && _folder == null; directory = directory.Parent)
                        {
                            var candidate = Path.Combine(directory.FullName, "Resources");
                            _folder = Directory.Exists(candidate) ? candidate : null;
                        }
                        if (_folder != null)
                        {
                            break;
                        }
                    }
                }
                return _folder;
            }
        }

        /// <summary>
        /// Frees a loaded asset; the stand-in's assets are plain objects, so nothing needs doing.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// The asset at the path (relative to the Resources folder, without extension) of the type;
        /// null if no such file.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Folder == null)
            {
                return null;
            }
            var full = Path.Combine(Folder, path);
            var directory = Path.GetDirectoryName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            foreach (var file in Directory.GetFiles(directory, Path.GetFileName(full) + ".*").OrderBy(x => x))
            {
                Type type;
                if (!_assetTypes.TryGetValue(Path.GetExtension(file), out type) || !systemTypeInstance.IsAssignableFrom(type))
                {
                    continue;
                }
                var asset = type == typeof(TextAsset) ? new TextAsset(File.ReadAllBytes(file))
                    : type == typeof(Texture2D) ? Texture2D.Placeholder(File.ReadAllBytes(file))
                    : type == typeof(AudioClip) ? AudioClip.Placeholder()
                    : type == typeof(GameObject) ? new GameObject(Path.GetFileName(full), true)
                    : (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(full);
                // A prefab placeholder names its components, one a line (such as ParticleSystem).
                if (type == typeof(GameObject))
                {
                    foreach (var component in File.ReadAllLines(file).Where(line => line.Trim().Length > 0))
                    {
                        ((GameObject)asset).AddComponent(typeof(Object).Assembly.GetType("UnityEngine." + component.Trim(), true));
                    }
                }
                return asset;
            }
            return null;
        }
    }
}
