using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StopSoundButton : MonoBehaviour
{
    public Sprite MusicOnImage;
	public Sprite MusicOffImage;

	private float previousMusicSourceVolume;
	private Button button;

	private void Awake()
	{       
			button = GetComponent<Button>();

        // if music is on show the music on sprite else show the music off sprite
        if (GameController.Instance.gameSettings.IsMusicOn)
		{
			button.image.sprite = MusicOnImage;
            button.onClick.AddListener(TurnMusicVolumeOff);
		}
		else
		{
			button.image.sprite = MusicOffImage;
            button.onClick.AddListener(TurnMusicVolumeOn);
		}
	}

	public void TurnMusicVolumeOff()
	{
        // save current music volume for turning on
        previousMusicSourceVolume = AudioManager.Instance.musicSourceVolume;
        // set music to off in the settings
        GameController.Instance.gameSettings.IsMusicOn = false;
        // change the button sprite
        button.image.sprite = MusicOffImage;
		// Remove the old handler first, or one click would run both actions.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(TurnMusicVolumeOn);
	}

	public void TurnMusicVolumeOn()
	{
		// set music to on in the settings
		GameController.Instance.gameSettings.IsMusicOn = true;
		button.image.sprite = MusicOnImage;
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(TurnMusicVolumeOff);
	}

}
