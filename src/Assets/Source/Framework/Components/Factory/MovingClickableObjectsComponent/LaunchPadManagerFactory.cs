/*
 * Creates launch pad managers from component data and the list of moving objects they govern. The
 * base factory builds a LaunchPadManager. The test subclass overrides the virtual Create to build
 * a LaunchPadManagerForTest from the same game object, random factory and arguments. Code that
 * depends on ILaunchPadManagerFactory can therefore switch to the test manager without other
 * changes.
 */
using System;
using System.Collections.Generic;
using Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Factory;
using ValneRex.Factory.MovingClickableObjectsComponent;
using ValneRex.Primitives;
using ValneRex.Framework;

namespace Assets.Source.Framework.Components.Factory.MovingClickableObjectsComponent
{
    public class LaunchPadManagerFactory : ILaunchPadManagerFactory
    {
        /// <summary>
        /// Protected rather than private, so the subclass below can pass the same checked
        /// dependencies to its own manager type.
        /// </summary>
        protected readonly GameObjectBase GameObjectBase;
        protected readonly IRandomFactory RandomFactory;

        public LaunchPadManagerFactory(GameObjectBase gameObjectBase, IRandomFactory randomFactory)
        {
            if (gameObjectBase == null)
            {
                throw new ArgumentNullException("gameObjectBase");
            }

            if (randomFactory == null)
            {
                throw new ArgumentNullException("randomFactory");
            }

            GameObjectBase = gameObjectBase;
            RandomFactory = randomFactory;
        }

        public virtual ILaunchPadManager Create(IMovingClickableObjectsComponentData componentData, IList<IMovingClickableObject> movingClickableObjects)
        {
            return new LaunchPadManager(GameObjectBase, RandomFactory, componentData, movingClickableObjects);
        }
    }

	/// <summary>
	/// Relies on the base constructor for the null checks on both dependencies.
	/// </summary>
	public class LaunchPadManagerFactoryForTest : LaunchPadManagerFactory
	{
		public LaunchPadManagerFactoryForTest(GameObjectBase gameObjectBase, IRandomFactory randomFactory)
			: base(gameObjectBase, randomFactory)
		{
		}

		public override ILaunchPadManager Create(IMovingClickableObjectsComponentData componentData, IList<IMovingClickableObject> movingClickableObjects)
		{
			return new LaunchPadManagerForTest(GameObjectBase, RandomFactory, componentData, movingClickableObjects);
		}
	}
}
