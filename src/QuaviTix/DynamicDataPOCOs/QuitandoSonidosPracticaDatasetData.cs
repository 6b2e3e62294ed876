using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One QuitandoSonidosPractica dataset: its practice items in order, each a word with one of its
    /// sounds taken away.
    /// </summary>
    public class QuitandoSonidosPracticaDatasetData
    {
        public int DatasetNum { get; set; }
        public List<QuitandoSonidosPracticaData> Data { get; set; }

        /// <summary>
        /// Data starts as an empty list, so the provider adds the items right after construction.
        /// </summary>
        public QuitandoSonidosPracticaDatasetData()
        {
            Data = new List<QuitandoSonidosPracticaData>();
        }
    }
}
