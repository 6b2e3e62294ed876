/*
 * Drives an activity tile's look from its status. SetStatus picks the icons and interactivity for
 * Completed, Locked or Normal, and calls SetGrayscale, which swaps the coloured icon for a grey
 * copy and gives the title and border the grey image's material.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActivityButton : MonoBehaviour
{
    public Button Button;
    public Image Icon;
    public Image Border;
    public Image GreyIcon;
    public Image LockIcon;
    public Image StarIcon;
    public Image PlusIcon;
    public Text Title;

    /// <summary>
    /// Grey mode copies the current icon sprite into GreyIcon so both show the same picture.
    /// Turning grey off sets the materials back to null, which makes the UI elements use their
    /// default material.
    /// </summary>
    public void SetGrayscale(bool bGrey)
    {
        if (bGrey)
        {
            GreyIcon.sprite = Icon.sprite;
            GreyIcon.gameObject.SetActive(true);
            Title.material = GreyIcon.material;
            Border.material = GreyIcon.material;
            Icon.gameObject.SetActive(false);
        }
        else
        {
            GreyIcon.gameObject.SetActive(false);
            Title.material = null;
            Border.material = null;
            Icon.gameObject.SetActive(true);
        }
    }

    public void SetStatus(ActivityStatus status)
    {
        switch (status)
        {
            case ActivityStatus.Completed:
                SetGrayscale(true);
                StarIcon.gameObject.SetActive(true);
                // PlusIcon is optional and checked for null; every other image field must be
                // assigned.
                if (PlusIcon != null) { PlusIcon.gameObject.SetActive(false); }
                Button.interactable = false;
                break;

            case ActivityStatus.Locked:
                SetGrayscale(true);
                LockIcon.gameObject.SetActive(true);
                if (PlusIcon != null) { PlusIcon.gameObject.SetActive(false); }
                Button.interactable = false;
                break;

            case ActivityStatus.Normal:
                SetGrayscale(false);
                Button.interactable = true;
                break;

            default:
                break;
        }
    }
}
