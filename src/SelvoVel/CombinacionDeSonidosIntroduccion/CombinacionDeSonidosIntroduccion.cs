/*
 * Reuses the syllable introduction activity for single sounds. It waits for the syllable
 * introduction's media and flags the dataset as sounds. It then sets a four-slot practice layout
 * and loads the sounds dataset instead of the syllable one.
 */
using SelvoVel.CombinacionDeSilabasIntroduccion;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;

namespace SelvoVel.CombinacionDeSonidosIntroduccion
{
    [ActivityVisibility(ReleaseLevel.Debug, ReleaseVisibility.Shown)]
    [ProductFeature(Product.StudentStarter)]
    public class CombinacionDeSonidosIntroduccion : CombinacionDeSilabasIntroduccion.CombinacionDeSilabasIntroduccion
    {
        #region Constructor
        public CombinacionDeSonidosIntroduccion(ActivityDependencies dependencies) : base(dependencies)
        {
            // The state manager waits on adding the "CombinacionDeSilabasIntroduccion" media set,
            // so the inherited activity can use that set's media.
            StateManager.WaitFor(new WaitEvent[] { AddMediaFromAnotherMediaSet("CombinacionDeSilabasIntroduccion", true) });

            SonidoDataset = true;
            // There are four start slots, each 180 px apart on the row y = 173.
            PracticeInitialPoints = new[]
            {
                new Point(60, 173),
                new Point(240, 173),
                new Point(420, 173),
                new Point(600, 173),
            };

            // There are four target slots, each 165 px apart on the lower row y = 361.
            PracticeTargetPoints = new[]
            {
                new Point(143, 361),
                new Point(308, 361),
                new Point(473, 361),
                new Point(638, 361),
            };

            // The engine starts left of the origin at x = -150, 10 px above the target row.
            PracticeEnginePoint = new Point(-150, 351);
            // This point is the same as the first target slot, (143, 361).
            LongTrainPoint = new Point(143, 361);
        }
        #endregion

        /// <summary>
        /// The dataset is read for the current DataSet through GetSonidosDatasetData.
        /// </summary>
        protected override void InitializeDatasetData()
        {
            DatasetData = new CombinacionDeSilabasIntroduccionDataProvider(DynamicDataProvider).GetSonidosDatasetData(DataSet);
        }
    }
}
