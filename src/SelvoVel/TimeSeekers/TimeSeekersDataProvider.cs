/*
 * Reads the "Datasets" list from a dynamic data provider and returns one entry, chosen by a
 * 1-based number. The data can first be loaded from a JSON string. Before the entry is returned,
 * each of its two animated-text lists is cut at the first item whose Audio and Word are both null.
 */
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Passage;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.TimeSeekers
{
    public class TimeSeekersDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public TimeSeekersDataProvider( IDynamicDataProvider dynamicDataProvider )
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the JSON into the given provider right away, so later GetDatasetData calls read
        /// from that data.
        /// </summary>
        public TimeSeekersDataProvider( string json, IDynamicDataProvider dynamicDataProvider )
            : this( dynamicDataProvider )
        {
            _dynamicDataProvider.LoadJson( json );
        }

        public TimeSeekersDatasetData GetDatasetData( int dataset )
        {
            var datasets = _dynamicDataProvider.Get<List<TimeSeekersDatasetData>>( "Datasets" );
            // The dataset number is 1-based: dataset 1 reads index 0, and 0 or a number above the
            // list count fails on the index.
            var datasetData = datasets[ dataset - 1 ];

            if ( datasetData.TextsToAnimate1 != null )
            {
                datasetData.TextsToAnimate1 = RemoveNullAnimatedTextPairs( datasetData.TextsToAnimate1 );
            }
            if ( datasetData.TextsToAnimate2 != null )
            {
                datasetData.TextsToAnimate2 = RemoveNullAnimatedTextPairs( datasetData.TextsToAnimate2 );
            }

            // Returns the same list element whose lists were trimmed above.
            return datasets[ dataset - 1 ];
        }

        private List<TimeSeekersTextToAnimate> RemoveNullAnimatedTextPairs( IEnumerable<TimeSeekersTextToAnimate> animatedTexts )
        {
            var animatedTextsArray = animatedTexts as TimeSeekersTextToAnimate[] ?? animatedTexts.ToArray();
            for ( var i = 0; i < animatedTextsArray.Count(); i++ )
            {
                var element = animatedTextsArray.ElementAt( i );
                // The first item with both fields null ends the list: for items A, B, empty, C the
                // result is A, B, so C is dropped as well.
                if ( element.Audio == null && element.Word == null )
                {
                    return animatedTextsArray.Take( i ).ToList();
                }
            }
            return animatedTextsArray.ToList();
        }
    }
}
