/*
 * Builds moving-clickable-objects components by joining four services held from construction with
 * the per-activity data, media set, object list, distribution behavior and optional launch-pad
 * data given to Create. Each call returns a new component, and every component gets the same
 * service instances.
 */
namespace Lanvania.Framework.Components.Factory
{
    using System;
    using System.Collections.Generic;
    using Lanvania.Framework.Components.Implementation;
    using ValneRex.Components;
    using ValneRex.Components.MovingClickableObjectsComponent;
    using ValneRex.Framework;
    using ValneRex.Media;
    using ValneRex.Factory;
    using ValneRex.Primitives;
    using ValneRex.Sprites;
    using ValneRex.Factory.MovingClickableObjectsComponent;

    /// <summary>
    /// Checks the shared services for null once at construction. Per-activity data passes straight
    /// through Create.
    /// </summary>
    public class MovingClickableObjectsComponentFactory : IMovingClickableObjectsComponentFactory
    {
        /// <summary>
        /// Protected, so a subclass that overrides Create can hand the same services to its own
        /// component.
        /// </summary>
        protected readonly IActivityTimerFactory TimerFactory;
        protected readonly ILaunchPadManagerFactory LaunchPadManagerFactory;
        protected readonly ILaunchPadFactory LaunchPadFactory;
        protected readonly ILogger Logger;

        public MovingClickableObjectsComponentFactory(
            IActivityTimerFactory timerFactory,
            ILaunchPadManagerFactory launchPadManagerFactory,
            ILaunchPadFactory launchPadFactory,
            ILogger logger)
        {
            // The checks run in parameter order, so when several arguments are null the exception
            // names the first one, timerFactory ahead of the rest.
            if (timerFactory == null)
            {
                throw new ArgumentNullException("timerFactory");
            }

            if (launchPadManagerFactory == null)
            {
                throw new ArgumentNullException("launchPadManagerFactory");
            }

            if (launchPadFactory == null)
            {
                throw new ArgumentNullException("launchPadFactory");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.TimerFactory = timerFactory;
            this.LaunchPadManagerFactory = launchPadManagerFactory;
            this.LaunchPadFactory = launchPadFactory;
            this.Logger = logger;
        }

        /// <summary>
        /// Virtual for subclasses. The distribution behavior is passed separately from data, even
        /// though data also carries one. launchPadDatas is optional and arrives as null when
        /// omitted.
        /// </summary>
        public virtual IMovingClickableObjectsComponent Create(
            IMovingClickableObjectsComponentData data,
            IMediaSet mediaSet,
            IList<IMovingClickableObject> objectCollection,
            IDistributionBehavior distributionBehavior,
            IList<LaunchPadData> launchPadDatas = null)
        {
            // Create checks none of its own arguments: data, mediaSet, objectCollection and
            // distributionBehavior reach the component as given, null included. The stored
            // services sit between mediaSet and objectCollection, matching the component
            // constructor's argument order.
            return new MovingClickableObjectsComponent(data, mediaSet, this.TimerFactory, this.LaunchPadManagerFactory, this.LaunchPadFactory, this.Logger, objectCollection, distributionBehavior, launchPadDatas);
        }
    }
}
