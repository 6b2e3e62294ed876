/*
 * Builds the page objects for both stories of one data set. It uses the layout table only to learn
 * how many pages each story has, and passes the activity, data set number and dataset data on to
 * every page.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.MyKindOfArt
{
    public class MyKindOfArt_Book
    {
        public List<MyKindOfArt_Page> Story1Pages { get; set; }
        public List<MyKindOfArt_Page> Story2Pages { get; set; }

        public MyKindOfArt_Book(Activity activity, int dataset, MyKindOfArtDatasetData datasetData)
        {
            var coordinateData = MyKindOfArtData.GetCoordinateData(dataset);

            Story1Pages = new List<MyKindOfArt_Page>();
            // Story 1 is taken from list position 0 and story 2 from position 1. Page numbers
            // start at 1, so a story with three pages yields pages 1, 2 and 3.
            var pagecount = coordinateData[0].Pages.Count;
            for(var i=1; i <= pagecount; i++)
            {
                Story1Pages.Add(new MyKindOfArt_Page(activity, dataset, 1, i, datasetData));
            }

            Story2Pages = new List<MyKindOfArt_Page>();
            pagecount = coordinateData[1].Pages.Count;
            for (var i = 1; i <= pagecount; i++)
            {
                Story2Pages.Add(new MyKindOfArt_Page(activity, dataset, 2, i, datasetData));
            }
        }
    }
}
