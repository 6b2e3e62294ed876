using System;
using ValneRex.Framework;

namespace Assets.Source.Framework.RewardScreen
{
    /// <summary>
    /// The museum exhibit the student chose.
    /// </summary>
    public class RewardSelectionEventArgs : EventArgs
    {
        public RewardSelection Selection { get; private set; }

        public RewardSelectionEventArgs(RewardSelection selection)
        {
            Selection = selection;
        }
    }
}
