/*
 * Font factory that creates a UnityFont from the given path.
 */
using ValneRex.Factory;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityFontFactory : IFontFactory
	{
		public UnityFontFactory()
		{
		}

		public IFont Create(string path)
		{
		    return new UnityFont(path);
		}
	}
}
