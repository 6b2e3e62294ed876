/*
 * Runs a reading activity in two states. The first state loads the activity JSON text asset and
 * the current dataset's values, passes both to a module deserializer, and keeps the start module
 * it produces. The second state runs the current module each time it is entered. When that module
 * reports Done, the second state moves to the module's NextModule and re-enters itself. LetsGo
 * calls the base method first, then disposes every module the deserializer built.
 */
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Attributes;
using ValneRex.Primitives;
using QuaviTix.Extensions;

namespace SelvoVel.FluentReader
{
    [ActivityVisibility(ReleaseLevel.kReleaseLevel3_AlmostCompleteButTesting, ReleaseVisibility.kVisibleToAll)]
    [ProductFeature(Product.kUnknown)]
    public class FluentReader : Activity 
    {
        /// <summary>
        /// The protected Test_ accessors let subclasses reach the private deserializer and data
        /// provider.
        /// </summary>
        protected FluentReaderDataProvider Test_FluentReaderDataProvider
        {
            get { return _dataProvider; }
        }
        protected ModuleDeserializer Test_ModuleDeserializer
        {
            get { return _moduleDeserializer; }
        }

        /// <summary>
        /// These state ids link the State attributes on State1 and State2 to the GoToState calls.
        /// </summary>
        protected const int STATE_BEGIN = 1;
        protected const int STATE_RUN_MODULES = 2;

        // The interactions of State1: where it enters, and where it is done.
        protected const int STATE_ENTER = FirstInteraction;
        protected const int STATE_DONE = FirstInteraction + 1;

        private readonly ModuleDeserializer _moduleDeserializer;
        private readonly FluentReaderDataProvider _dataProvider;
        private readonly IResourceLoader _resourceLoader;
    
        /// <summary>
        /// This is the module that STATE_RUN_MODULES runs. It stays null until State1's enter
        /// interaction sets it from the deserializer.
        /// </summary>
        protected IActivityModule _currModule = null;

        public FluentReader(ActivityDependencies dependencies, IResourceLoader resourceLoader)
            : base(dependencies) {
            _resourceLoader = resourceLoader;

            // The base constructor has already run at this point, so the factories and managers
            // passed here come from the base activity.
            _moduleDeserializer = new ModuleDeserializer(DynamicDataProvider, Factory.GraphicFactory, Factory.AudioFactory, Factory.VideoFactory, Factory.TextFactory,
                MediaSet, StateManager, AudioManager, RecordingManager, dependencies.RecordingsUploader, Factory.ActivityTimerFactory, TimeOutManager, NavBar, DataSet);

            _dataProvider = new FluentReaderDataProvider(DynamicDataProvider, LoggingManager);
        }

        [State(STATE_BEGIN)]
        public void State1()
        {
            switch (StateManager.Interaction)
            {
                case STATE_ENTER:
                    // The start module is read only after Deserialize has consumed both the JSON
                    // text and the dataset dictionary.
                    var activityTextAsset = _resourceLoader.LoadTextAsset("ActivityData/FluentReader.activity.json");
                    var datasetData = _dataProvider.GetDatasetDataDictionary(DataSet);
                    _moduleDeserializer.Deserialize(activityTextAsset.Text, datasetData);
                    _currModule = _moduleDeserializer.StartModule;
                    break;
                case STATE_DONE:
                    StateManager.GoToState(STATE_RUN_MODULES);
                    break;

                default:
                    // Any interaction other than enter or done is repeated rather than handled.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_RUN_MODULES)]
        public void State2()
        {
            // If the start module is missing, or a chain ends with a null NextModule, the code
            // only logs a warning and the state does not change.
            if (_currModule == null)
                LoggingManager.Warning("_currModule is null; activity module transitions may have not been set up properly.");
            else if (_currModule.Done)
            {
                // After advancing, the code re-enters the same state so that the next pass runs or
                // advances the new module.
                _currModule = _currModule.NextModule;
                StateManager.GoToState(STATE_RUN_MODULES);
            }
            else
                _currModule.Run();
        }

        public override void LetsGo()
        {
            base.LetsGo();

            // Modules are disposed only after base.LetsGo returns.
            foreach (var module in _moduleDeserializer.AllModules)
                module.SafeDispose();
        }
     }
}
