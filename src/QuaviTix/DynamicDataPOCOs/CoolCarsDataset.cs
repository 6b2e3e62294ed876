using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One CoolCars dataset: its vocabulary questions in order, one per part of the car.
    /// </summary>
    public class CoolCarsDataset
    {
        public int DatasetNumber { get; set; }
        public List<CoolCarsQuestion> Questions { get; set; }
    }
}
