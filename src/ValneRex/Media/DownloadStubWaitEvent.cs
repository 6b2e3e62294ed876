using ValneRex.Event;

namespace ValneRex.Media
{
    /// <summary>
    /// Class to determine if all parts of the activity are loaded.
    /// </summary>
    public class DownloadStubWaitEvent : WaitEvent
    {
        private readonly IStub _stub;

        /// <summary>
        /// Wait for the items in the passed iin stub to be downloaded, returns nothign but
        /// uses the overrides of the base wait class.
        /// </summary>
        /// <param name="stub">Media contianing the download files needed to play the activity.</param>
        public DownloadStubWaitEvent(IStub stub)
        {
            _stub = stub;
        }
        /// <summary>
        /// Checks the status of all elements in the stub, returning when all elements
        /// have been downloaded.
        /// </summary>
        public override bool IsFinished
        {
            get
            {
                // All three loaders must report done. The checks stop at the first one that is not
                // finished.
                if (!_stub.AudioElementLoader.CheckDownloadStatus()) return false;
                if (!_stub.GraphicElementLoader.CheckDownloadStatus()) return false;
                if (!_stub.AnimationElementLoader.CheckDownloadStatus()) return false;
                return true;
            }
        }

        /// <summary>
        /// Pauses, not used for this class.
        /// </summary>
        public override void Interrupt()
        {
        }
    }
}
