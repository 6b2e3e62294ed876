using UnityEngine;
using UnityEngine.UI;
using ValneRex.Framework;

namespace Assets.Source.Framework
{
    /// <summary>
    /// The error panel of the "Prefabs/DelightfulDiagnostics" prefab: a title, a message, the
    /// picture for the kind of problem (one of Images, by index) and the troubleshooting details.
    /// </summary>
    public class DelightfulDiagnostics : MonoBehaviour
    {
        public Text Title;
        public Text Message;
        public Text Details;
        public GameObject[] Images;

        /// <summary>
        /// Shows the given problem; only the picture at image is switched on.
        /// </summary>
        public void SetData(ITroubleshootingInfo info, string title, string text, int image)
        {
            if (Title != null)
            {
                Title.text = title;
            }

            if (Message != null)
            {
                Message.text = text;
            }

            if (Details != null)
            {
                Details.text = info.Info;
            }

            if (Images != null)
            {
                for (var i = 0; i < Images.Length; i++)
                {
                    Images[i].SetActive(i == image);
                }
            }
        }
    }
}
