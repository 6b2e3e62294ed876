/*
 * Holds four bananapult tutorial completion flags stored under the TutorialState student data key.
 * The injected constructor subscribes to the provider's completion event and, if a student is
 * logged in, requests the stored value, which DataReceived copies into the flags. Without a login
 * it marks every step finished and requests nothing. SaveChanges writes this object back, Clear
 * resets the flags and saves, and Dispose unsubscribes.
 */
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;
using ValneRex.Framework;
using Zenject;

namespace Lanvania.Mercury
{
    public class TutorialStateData : ITutorialStateData
    {
        private IStudentDataProvider _studentDataProvider;
        private ILogger _logger;

        /// <summary>
        /// Sets no provider or logger, so Clear, Debug, SaveChanges and Dispose need an instance
        /// built by the injected constructor.
        /// </summary>
        public TutorialStateData()
        {
            
        }

        [Inject]
        public TutorialStateData(IStudentDataProvider studentDataProvider, IAuthenticationInfo authenticationInfo, ILogger logger)
        {
            _studentDataProvider = studentDataProvider;
            _logger = logger;
            // Subscribing before sending the request ensures DataReceived sees the reply even if
            // it arrives at once.
            _studentDataProvider.OnGetValueCompleted += DataReceived;
            if (authenticationInfo.IsStudentLoggedIn)
            {
                _studentDataProvider.GetValueAsync(StudentDataKey.TutorialState.ToString());
            }
            else
            {
                BananapultTutorialStoreFinished = true;
                BananapultTutorialBuyBananasFinished = true;
                BananapultTutorialPlacementFinished = true;
                BananapultTutorialFiringFinished = true;
            }
        }

        public bool BananapultTutorialStoreFinished { get; set; }
        public bool BananapultTutorialBuyBananasFinished { get; set; }
        public bool BananapultTutorialPlacementFinished { get; set; }
        public bool BananapultTutorialFiringFinished { get; set; }

        public void Dispose()
        {
            _studentDataProvider.OnGetValueCompleted -= DataReceived;
        }

        public void Clear()
        {
            BananapultTutorialStoreFinished = false;
            BananapultTutorialBuyBananasFinished = false;
            BananapultTutorialPlacementFinished = false;
            BananapultTutorialFiringFinished = false;
            SaveChanges();
        }

        /// <summary>
        /// Writes the four flags to the debug log between banner lines.
        /// </summary>
        public void Debug()
        {
            _logger.Debug("\n================ TUTORIAL DATA DUMP =================\n");
            _logger.Debug("Bananapult Tutorial Store Finished: " + BananapultTutorialStoreFinished);
            _logger.Debug("Bananapult Tutorial Buy Bananas Finished: " + BananapultTutorialBuyBananasFinished);
            _logger.Debug("Bananapult Tutorial Placement Finished: " + BananapultTutorialPlacementFinished);
            _logger.Debug("Bananapult Tutorial Firing Finished: " + BananapultTutorialFiringFinished);
            _logger.Debug("\n======================================================\n");
        }

        public void SaveChanges()
        {
            // The whole object is passed as the value, so all four flags are saved together.
            _studentDataProvider.SetValueAsync(StudentDataKey.TutorialState.ToString(), this);
        }

        private void DataReceived(object sender, StudentDataProviderEventArgs e)
        {
            if (e.Success)
            {
                // The reply is read as another TutorialStateData; a null value leaves the current
                // flags unchanged.
                var tutStateData = e.GetValue<TutorialStateData>();
                if (tutStateData != null)
                {
                    BananapultTutorialStoreFinished = tutStateData.BananapultTutorialStoreFinished;
                    BananapultTutorialBuyBananasFinished = tutStateData.BananapultTutorialBuyBananasFinished;
                    BananapultTutorialPlacementFinished = tutStateData.BananapultTutorialPlacementFinished;
                    BananapultTutorialFiringFinished = tutStateData.BananapultTutorialFiringFinished;
                }
            }
            else
            {
                // A failed read only logs an error, so the flags keep their current values, which
                // are false unless something has set them since construction.
                _logger.Error("No Tutorial State Data Received!");
            }
        }
    }
}
