/*
 * Assembles a moving-clickable-objects component from its settings, a media set, objects that
 * already exist and a distribution behavior.
 */
using ValneRex.Components;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Framework;
using ValneRex.Media;
using System.Collections.Generic;

namespace ValneRex.Factory
{
    public interface IMovingClickableObjectsComponentFactory
    {
        /// <summary>
        /// The launch pad data list is optional and defaults to null.
        /// </summary>
        IMovingClickableObjectsComponent Create(IMovingClickableObjectsComponentData data, IMediaSet mediaSet,
            IList<IMovingClickableObject> objectCollection,
            IDistributionBehavior distributionBehavior,
            IList<LaunchPadData> launchPadDatas = null);
    }
}
