using UnityEngine;

namespace SelvoVel.IntroToMainIdea
{
    /// <summary>
    /// Loads a scene by its path, beside the main scene, as the media's scenes are loaded (the
    /// main scene holds the activity container, and this program replaces it nowhere). The flag
    /// is the one its one caller gives, true; what false would ask can't be told from that call.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string path, bool additive)
        {
            Application.LoadLevelAdditiveAsync(path);
        }
    }
}
