using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Lets the player pick deathmatch or Ram Royale; a pick hides the panel and runs its action.
/// </summary>
public class GameModePanel : PopupWindow
{
    public Button deathmatchButton;
    public Button ramRoyaleButton;

    public void Show(UnityAction onDeathmatchChosen, UnityAction onRamRoyaleChosen)
    {
        SetChoice(deathmatchButton, onDeathmatchChosen);
        SetChoice(ramRoyaleButton, onRamRoyaleChosen);
        Show();
    }

    void SetChoice(Button button, UnityAction onChosen)
    {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            Hide();
            if (onChosen != null)
            {
                onChosen();
            }
        });
    }
}
