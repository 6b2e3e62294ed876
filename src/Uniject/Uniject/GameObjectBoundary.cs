/*
 * Attribute with no data, allowed only on classes and parameters.
 */
using System;

namespace Uniject
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Parameter)]
	public class GameObjectBoundary : Attribute
	{
		public GameObjectBoundary ()
		{
		}
	}
}
