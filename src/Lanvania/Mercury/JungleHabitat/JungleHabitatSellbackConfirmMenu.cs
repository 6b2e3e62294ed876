/*
 * Shows the current sellback value in PriceText. Start subscribes to SellbackValueChanged, and
 * each notification reads SellbackValue() and writes it as text, so the text keeps its initial
 * content until the first change.
 */
using ValneRex;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Lanvania.Mercury.JungleHabitat
{
    public class JungleHabitatSellbackConfirmMenu : uConfirmMenu
    {
        [Inject]
        private ISellbackManager _sellbackManager;

        public Text PriceText;

        private int _price;
        
        public void Start()
        {
            _sellbackManager.SellbackValueChanged += SetPriceText;                       
        }

        private void SetPriceText()
        {
            _price = _sellbackManager.SellbackValue();
            PriceText.text = _price.ToString();
        }
    }
}
