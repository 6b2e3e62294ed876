/*
 * Fills an activity menu for one selected activity. It sets the header image and title, then
 * rebuilds one button per sub-activity under ButtonContainer, or a single button for the activity
 * itself when it has none. While a complete-all activity is partly done, it locks the menu.
 * DeloreanInterface.Instance supplies the button template and sprites and receives each button's
 * click through SelectActivity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ActivityScreen : MonoBehaviour
{
    public Image TitleImage;
    public Text Title;
    public Button CloseButton;
    public Image CloseLockButton;
    public Image LockedMenuScreen;
    public RectTransform ButtonContainer;
    public MapActivity SelectedActivity;
    private readonly List<ActivityButton> _activityButtons = new List<ActivityButton>();

    public void UpdateActivityScreen(MapActivity activity)
    {
        SelectedActivity = activity;
        // A null activity only clears SelectedActivity; the existing buttons and title stay as
        // they were.
        if (activity == null)
            return;

        if (TitleImage != null)
        {
            TitleImage.sprite = DeloreanInterface.Instance.GetImage(activity);
        }

        if (!string.IsNullOrEmpty(activity.MenuTitle))
        {
            Title.text = activity.MenuTitle;
        }

        // Buttons from the previous call are destroyed first, so calling this again for another
        // activity never stacks buttons.
        foreach (var item in _activityButtons)
        {   
            Destroy(item.gameObject);
        }
        _activityButtons.Clear();

        var completeAll = false;
        // The lock applies only when some but not all sub-activities are completed: with 3
        // sub-activities, 1 completed locks the menu, while 0 or 3 completed leave it open.
        if (activity.CompleteAll)
        {
            var finished = activity.SubActivities.FindAll(x => x.Status == ActivityStatus.Completed).Count;
            if (finished > 0 && finished < activity.SubActivities.Count)
                completeAll = true;
        }
        if (LockedMenuScreen != null)
        {
            LockedMenuScreen.gameObject.SetActive(completeAll);
        }
        CloseButton.interactable = !completeAll;

        if (activity.SubActivities.Count > 0)
        {
            foreach (var item in activity.SubActivities)
                SetupButton(item);
        }
        else
            SetupButton(activity);
    }

    private void SetupButton(MapActivity activity)
    {
        var subActivityButton = Instantiate(DeloreanInterface.Instance.ActivityButtonTemplate);
        // A titled activity that is not ThisOrThat shows its menu title over a target graphic with
        // alpha zero; a description, when present, then replaces that text with a smaller layout.
        if (!string.IsNullOrEmpty(activity.MenuTitle) && !activity.ThisOrThat)
        {
           subActivityButton.Title.text = activity.MenuTitle;
           subActivityButton.Button.targetGraphic.color = new Color(255, 255, 255, 0);
        }
        if (!string.IsNullOrEmpty(activity.Description))
        {
           subActivityButton.Title.text = activity.Description;
           subActivityButton.Title.fontSize = 13;
           subActivityButton.Title.lineSpacing = 0.75f;

           subActivityButton.Title.rectTransform.sizeDelta = new Vector2(100, 50);
           subActivityButton.Title.rectTransform.anchoredPosition = new Vector2(0, -40);
           subActivityButton.Icon.rectTransform.anchoredPosition = new Vector2(0, 4.1f);
        }
        if (activity.MiniSequence)
             subActivityButton.PlusIcon.gameObject.SetActive(true);
        else
            subActivityButton.PlusIcon = null;

        subActivityButton.transform.SetParent(ButtonContainer, false);

        var activityImage = DeloreanInterface.Instance.GetImage(activity);
        if (activityImage != null)
        {
            subActivityButton.Icon.sprite = activityImage;
        }

        subActivityButton.SetStatus(activity.Status);

        _activityButtons.Add(subActivityButton);

        subActivityButton.Button.onClick.AddListener(() =>
        {
            SelectActivity(activity);
        });
    }

    public void SelectActivity(MapActivity act)
	{
		DeloreanInterface.Instance.SelectActivity(act);
	}
}
