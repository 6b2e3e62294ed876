/*
 * Creates progress timers: each Create call builds a new ProgressTimer from the given media set,
 * the graphic factory supplied at construction and the orientation flag.
 */
using ValneRex.Components;
using ValneRex.Framework;
using Lanvania.Framework.Components.Implementation;
using ValneRex.Factory;


namespace Lanvania.Framework.Components.Factory
{
    public class ProgressTimerFactory : IProgressTimerFactory
    {
        /// <summary>
        /// Every timer this factory creates receives this same instance.
        /// </summary>
        protected readonly IGraphicFactory GraphicFactory;

        public ProgressTimerFactory(IGraphicFactory graphicFactory)
        {
            GraphicFactory = graphicFactory;
        }

        /// <summary>
        /// vertical defaults to true; mediaSet is passed to ProgressTimer without a check.
        /// </summary>
        public IProgressTimer Create(Interface.Media.IMediaSet mediaSet, bool vertical = true)
        {            
            return new ProgressTimer(mediaSet, GraphicFactory, vertical);
        }
    }
}
