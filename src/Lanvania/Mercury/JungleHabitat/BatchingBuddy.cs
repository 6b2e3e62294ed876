using SelvoVel;
using UnityEngine;

namespace Lanvania.Mercury.JungleHabitat
{
    /// <summary>
    /// Combines the static scenery under this object for drawing. The scene waits for it, and it
    /// is ready once it has started.
    /// </summary>
    public class BatchingBuddy : MonoBehaviour, IReady
    {
        public bool IsReady { get; private set; }

        public void Start()
        {
            StaticBatchingUtility.Combine(gameObject);
            IsReady = true;
        }
    }
}
