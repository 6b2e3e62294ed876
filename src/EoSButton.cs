using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One category of the end-of-session screen, such as activities completed; DoInfo shows its
/// count.
/// </summary>
public class EoSButton : MonoBehaviour
{
    public Text CountText;

    public void DoInfo(int count)
    {
        CountText.text = count.ToString();
        gameObject.SetActive(true);
    }
}
