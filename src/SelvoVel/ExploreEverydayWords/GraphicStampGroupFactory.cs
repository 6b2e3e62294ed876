/*
 * Builds a GraphicStampGroup whose stamps each load the same graphic and audio names from the
 * media set. It also returns every download's wait event through the out parameter so the caller
 * can wait for the media.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.ExploreEverydayWords
{
    public class GraphicStampGroupFactory
    {
        private readonly IMediaSet _mediaSet;
        private readonly IGraphicFactory _graphicFactory;
        private readonly IAudioFactory _audioFactory;

        public GraphicStampGroupFactory(IMediaSet mediaSet, IGraphicFactory graphicFactory, IAudioFactory audioFactory)
        {
            _mediaSet = mediaSet;
            _graphicFactory = graphicFactory;
            _audioFactory = audioFactory;
        }

        public GraphicStampGroup Create(int numberOfObjects, string graphicName, string audioName, Point iconLocation, 
            GraphicGroupZIndex graphicGroupZIndex, out WaitEvent[] waitEvents)
        {
            var graphicStamps = new List<GraphicStamp>();
            var waitEventList = new List<WaitEvent>();
            
            // Each stamp gets its own graphic and audio instance, with two wait events per stamp,
            // so 3 stamps give 6.
            for (var i = 0; i < numberOfObjects; i++)
            {
                var graphic = _graphicFactory.Create(_mediaSet, graphicName);
                var audio = _audioFactory.Create(_mediaSet, audioName, AudioType.Reflex, AudioRequirement.Optional);

                waitEventList.Add(graphic.Download());
                waitEventList.Add(audio.Download());

                // Every stamp receives the same z-index counter, which the caller also shares
                // across groups.
                graphicStamps.Add(new GraphicStamp(graphic, audio, graphicGroupZIndex));
            }

            waitEvents = waitEventList.ToArray();

            return new GraphicStampGroup(graphicStamps.ToArray(), iconLocation);
        }
    }
}
