/*
 * Creates a UnityMaterial from the given material path.
 */
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityMaterialFactory : IMaterialFactory
	{
	    public IMaterial Create(string materialPath)
		{
            return new UnityMaterial(materialPath);
		}
	}
}
