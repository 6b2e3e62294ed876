/*
 * Shows this object and starts its CompleteMenuOpen animator state.
 */
using UnityEngine;

public class CompleteScreen : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
        transform.GetComponent<Animator>().Play("CompleteMenuOpen");
    }
}
