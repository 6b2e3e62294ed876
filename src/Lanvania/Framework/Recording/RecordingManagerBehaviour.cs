/*
 * Unity component with a coroutine that asks the user for microphone access and waits for the
 * answer, then checks whether access was granted.
 */
using System.Collections;
using UnityEngine;

namespace Lanvania.Framework.Recording
{
    public class RecordingManagerBehaviour : MonoBehaviour
    {

        private void Start()
        {
        }

        public IEnumerator RequestPermission()
        {
            yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);

            if (Application.HasUserAuthorization(UserAuthorization.Microphone))
            {
            }
        }
    }
}
