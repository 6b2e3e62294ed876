using QuaviTix.Tasks;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// Makes the booster bits of one activity's reward manager. Each bit is worth one; the orange bit
    /// is worth what it is given. A bit turns purple when collected, and is then worth two, when it
    /// is purple or, at the purple probability the activity sets (none by default), by chance. The
    /// bits' art ("BoosterBit_" and the colour) comes from the reward screen's media set.
    /// </summary>
    public class BoosterBitFactory : IBoosterBitFactory
    {
        private readonly IGraphicFactory _graphicFactory;
        private readonly IRandomFactory _randomFactory;
        private IMediaSet _mediaSet;
        private float _purpleProbability;

        public BoosterBitFactory(IGraphicFactory graphicFactory, IRandomFactory randomFactory, IMediaSetFactory mediaSetFactory)
        {
            _graphicFactory = graphicFactory;
            _randomFactory = randomFactory;
            mediaSetFactory.LookupMedia("RewardScreen").ContinueWith(x => _mediaSet = x.Result, TaskContinuationOptions.ExecuteSynchronously);
        }

        public IBoosterBit Create(BoosterBitColor color)
        {
            var purple = color == BoosterBitColor.Purple || _randomFactory.NextDouble() < _purpleProbability;
            var boosterBit = new BoosterBit(CreateGraphic(color), color, purple ? 2 : 1);
            if (purple)
            {
                boosterBit.SetCollectionColor(BoosterBitColor.Purple, CreateGraphic(BoosterBitColor.Purple));
            }
            return boosterBit;
        }

        public IBoosterBit CreateOrangeBoosterBit(int value)
        {
            return new BoosterBit(CreateGraphic(BoosterBitColor.Orange), BoosterBitColor.Orange, value);
        }

        public void SetPurpleProbability(float probability)
        {
            _purpleProbability = probability;
        }

        private IGraphic CreateGraphic(BoosterBitColor color)
        {
            return _graphicFactory.Create(_mediaSet, "BoosterBit_" + color, null, false, false);
        }
    }
}
