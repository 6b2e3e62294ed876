/*
 * Confirm menu for selling a track piece; its price label shows the sellback manager's current
 * value and is refreshed each time that value changes.
 */
using ValneRex.Framework;
using Zenject;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Determines whether a track peice should be sold
    /// </summary>
    public class MazelCoasterSellbackConfirmMenu : uConfirmMenu
    {
        [Inject]
        ILogger _logger;

        [Inject]
        ISellbackManager _sellbackManager;

        public Text PriceText;
        int _price;


        public void Start()
        {
            _sellbackManager.SellbackValueChanged += SetPriceText;
        }

        void SetPriceText()
        {
            // The label keeps its scene value until the first change event.
            _price = _sellbackManager.SellbackValue();
            PriceText.text = _price.ToString();
        }
    }
}
