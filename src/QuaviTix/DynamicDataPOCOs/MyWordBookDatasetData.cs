using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// The words one My Word Book dataset unlocks, in data order.
    /// </summary>
    public class MyWordBookDatasetData
    {
        public int Dataset { get; set; }

        public List<MyWordBookData> MyWordBookDatas { get; set; }
    }
}
