/*
 * Shows an achievement as unlocked once a successful read-only user-data callback lists its name
 * among the player's owned achievements, and opens the achievement dialog with its sprite and
 * description when Display is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementDisplay : MonoBehaviour {

    public Achievement achievement;
    Image image;
    Button button;

    public void Start()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();
    }

    void OnEnable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess += HandleCallbackSuccess;
    }
    void OnDisable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess -= HandleCallbackSuccess;
    }

    void HandleCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle style)
    {
        // Once the button is interactable the entry is already unlocked, so later callbacks stop
        // here without scanning the owned list again.
        if (achievement != null && !button.interactable)
        {
            if (method == PlayFabAPIMethods.GetUserData && details == "readonly")
            {
                for(int i = 0; i < PF_PlayerData.ownedAchievements.Length; i++)
                {
                    // Matching uses the asset's name, the same string that Display passes to the
                    // dialog.
                    if(PF_PlayerData.ownedAchievements[i] == achievement.name)
                    {
                        image.enabled = true;
                        image.sprite = achievement.image;
                        button.interactable = true;
                        break;
                    }
                }
            }
            
        }     
    }

    public void Display()
    {
        Singleton<DialogCanvasController>.Instance.RequestAchievementView(achievement.name, achievement.image, achievement.description, true);
    }
}
