using System;
using QuaviTix.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    /// <summary>
    /// The scene's Let's Go button. A press or a forced Let's Go raises OnLetsGo; subclasses may
    /// hold a press back by overriding LetsGo.
    /// </summary>
    public class uLetsGoButton : MonoBehaviour, ILetsGoButton
    {
        public event Action OnLetsGo;

        public virtual void Start()
        {
            GetComponent<Button>().onClick.AddListener(LetsGo);
        }

        /// <summary>
        /// Goes on at once, whatever a subclass's LetsGo would wait for.
        /// </summary>
        public void ForceLetsGo()
        {
            OnLetsGo.RaiseAction();
        }

        protected virtual void LetsGo()
        {
            OnLetsGo.RaiseAction();
        }
    }
}
