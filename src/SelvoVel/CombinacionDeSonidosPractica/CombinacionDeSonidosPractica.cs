/*
 * Adapts the syllable practice activity to single phonemes. The constructor waits for the syllable
 * practice media, turns on phoneme mode and sets a four-train tutorial. Init loads word data from
 * the sounds data provider. InitializeTutorial places the four tutorial trains and labels them
 * with the letters of "mesa", and the word train gets the whole word.
 */
using SelvoVel.CombinacionDeSilabasPractica;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;

namespace SelvoVel.CombinacionDeSonidosPractica
{
    [ProductFeature(Product.StudentStarter)]
    [ActivityVisibility(ReleaseLevel.Debug, ReleaseVisibility.Shown)]
    public class CombinacionDeSonidosPractica : CombinacionDeSilabasPractica.CombinacionDeSilabasPractica
    {

        #region Constructors
        public CombinacionDeSonidosPractica(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory) : base(dependencies, progressDotsFactory)
        {
            StateManager.WaitFor(new WaitEvent[] { AddMediaFromAnotherMediaSet("CombinacionDeSilabasPractica", true) });
            IsPhoneme = true;
            // This count bounds the tutorial loop, so TrainList and TrainLocations[2] need at
            // least four entries.
            NumOfTrainsInTutorial = 4;
            ProgressDotsFactory = progressDotsFactory;
        }
        #endregion

        #region Override Methods
        protected override void Init()
        {
            Data = new CombinacionDeSonidosPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        protected override void InitializeTutorial()
        {
            for (int i = 0; i < NumOfTrainsInTutorial; i++)
            {
                TrainList[i].RegPoint = new Point(0, TrainList[i].Height);
                // Tutorial trains take their positions from the third layout row of
                // TrainLocations.
                TrainList[i].Location = TrainLocations[2][i];
                // The highlight moves 5 px left and 6 px up, so (100, 50) becomes (95, 44).
                TrainList[i].ButtonHighlight.Location = new Point(TrainList[i].ButtonHighlight.Location.X - 5, TrainList[i].ButtonHighlight.Location.Y - 6);
                // This is applied after Location is set, so every train ends DistanceToMoveDown
                // below its layout point.
                TrainList[i].Y = TrainList[i].Y + DistanceToMoveDown;
                TrainList[i].ZIndex = 1;
            }
            // Letters are added in train order, so the index in SyllableTrainText matches the
            // train index, 0 to 3.
            SyllableTrainText.Add(InitializeText("m", Fontsize, TrainList[0]));
            SyllableTrainText.Add(InitializeText("e", Fontsize, TrainList[1]));
            SyllableTrainText.Add(InitializeText("s", Fontsize, TrainList[2]));
            SyllableTrainText.Add(InitializeText("a", Fontsize, TrainList[3]));

            WordTrainWord = InitializeText("mesa", Fontsize, WordTrain);
        }
        #endregion

    }
}
