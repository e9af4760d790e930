/*
 * Fills an achievement popup with a name, a picture and a description, then opens it through
 * PopupWindow.Show.
 */
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementView : PopupWindow
{
    public TMP_Text orderName;
    public Image image;
    public TMP_Text description;

    public void Show(string orderName, Sprite image, string description)
    {
        this.orderName.text = orderName;
        this.image.sprite = image;
        this.description.text = description;

        base.Show();
    }
   
}
