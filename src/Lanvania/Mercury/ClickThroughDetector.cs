using System;
using QuaviTix.Extensions;
using Lanvania.Mercury.Utility;
using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Sits on a backdrop collider behind the scene's objects, so a click that reaches it hit
    /// nothing else; clicks over the UI are not counted.
    /// </summary>
    public class ClickThroughDetector : MonoBehaviour, IClickThroughDetector
    {
        public event Action ClickCaught;

        public void OnMouseUpAsButton()
        {
            if (Utilities.InputOverUI())
                return;

            ClickCaught.RaiseAction();
        }
    }
}
