using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.AffixAction
{
    /// <summary>
    /// Reads AffixAction's data: a dataset's words and column options, the introduction's example
    /// (the file's top-level "SampleData") and the fixed layout and belt colours.
    /// </summary>
    public class AffixActionDataProvider
    {
        private const int MaxActions = 8;

        private readonly IDynamicDataProvider _dynamicDataProvider;

        public AffixActionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public AffixActionDatasetData GetAffixData(int dataset)
        {
            Dictionary<string, object> rawData = _dynamicDataProvider.GetDatasetJson(dataset);
            return _dynamicDataProvider.GetFromJson<AffixActionDatasetData>(_dynamicDataProvider.GetJson(rawData));
        }

        public AffixSampleData GetAffixSampleData()
        {
            return _dynamicDataProvider.Get<AffixSampleData>("SampleData");
        }

        /// <summary>
        /// Up to eight moves: the pop-up box holds them in two rows of four, the belt shows one slot
        /// per word and the new-word box lists the words down its left side.
        /// </summary>
        public AffixActionPoints GetAffixPoints()
        {
            return new AffixActionPoints
            {
                PopupBoxHiddenPoint = new Point(0, 100),
                PopupBoxInitialPoint = Point.Origin,
                ActionIconPoints = Enumerable.Range(0, MaxActions).Select(i => new Point(12 + (i % 4) * 72, 12 + (i / 4) * 72)).ToArray(),
                DisplayActionIconPoints = Enumerable.Range(0, MaxActions).Select(i => new Point(160 + i * 78, -20)).ToArray(),
                MiniActionIconPoints = Enumerable.Range(0, MaxActions).Select(i => new Point(16, 20 + i * 48)).ToArray()
            };
        }

        /// <summary>
        /// The reward animations are drawn with a purple belt (hue 0.8-0.9); these shift it to the
        /// learner's belt colour.
        /// </summary>
        public float GetHueShiftForBeltColor(AffixAction.Belt belt)
        {
            switch (belt)
            {
                case AffixAction.Belt.Yellow:
                    return 0.31f;
                case AffixAction.Belt.Orange:
                    return 0.23f;
                case AffixAction.Belt.Green:
                    return 0.48f;
                case AffixAction.Belt.Blue:
                    return 0.75f;
                default:
                    return 0f;
            }
        }

        public float GetSaturationOffsetForBeltColor(AffixAction.Belt belt)
        {
            return belt == AffixAction.Belt.White || belt == AffixAction.Belt.Black ? -1f : 0f;
        }

        public float GetValueOffsetForBeltColor(AffixAction.Belt belt)
        {
            switch (belt)
            {
                case AffixAction.Belt.White:
                    return 0.3f;
                case AffixAction.Belt.Black:
                    return -0.8f;
                default:
                    return 0f;
            }
        }
    }
}
