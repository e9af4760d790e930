/*
 * Animates an experience bar that fills from the player's current level progress by a given amount
 * of experience, wrapping to empty and firing a callback at each level boundary. Activate seeds
 * the fill and the remaining experience from PF_PlayerData and adds the caller's callbacks. Update
 * then drains the experience at a fixed fill rate each frame until it runs out, and the final
 * callback fires once. OnDisable drops every subscribed callback.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.Events;

public class ExperienceBarController : MonoBehaviour
{
    public UnityEngine.ParticleSystem levelUpParticleSystem;
    public UIParticleSystem uiPS;
    public UnityEngine.UI.Image displaySlider;
    /// <summary>
    /// Fraction of the bar filled per second; at 0.1 a whole level takes 10 seconds regardless of
    /// how much experience it needs.
    /// </summary>
    public float ratioFillPerSecond = 0.1f;

    private UnityEngine.UI.Text experienceText;
    private UnityAction onSliderEndReachedCallback;
    private UnityAction onFinalDestinationReachedCallback;
    private float experienceToAdd;
    private float experienceToLevelUp;
    private int addedLevels;
    private bool finalPosReached;

    void Start()
    {
        experienceText = GetComponentInChildren<UnityEngine.UI.Text>();
    }

    public void Activate(int experienceToAdd, UnityAction onSliderEndReachedCallback, UnityAction onFinalDestinationReachedCallback)
    {
        if (experienceText == null)
        {
            experienceText = GetComponentInChildren<UnityEngine.UI.Text>(true);
        }

        displaySlider.fillAmount = (float)PF_PlayerData.playerDisplayData.CurrentLevelExperience / (float)PF_PlayerData.playerDisplayData.ExperienceNeededToLevelUp;
        experienceText.text = PF_PlayerData.playerDisplayData.PlayerLevel.ToString();

        this.experienceToAdd = experienceToAdd;
        experienceToLevelUp = PF_PlayerData.playerDisplayData.ExperienceNeededToLevelUp - PF_PlayerData.playerDisplayData.CurrentLevelExperience;
        // The level-up particle effect is combined into the same delegate, so it plays at every
        // boundary crossed.
        this.onSliderEndReachedCallback += onSliderEndReachedCallback + showLevelUpParticleSystem;
        this.onFinalDestinationReachedCallback += onFinalDestinationReachedCallback;
        
        finalPosReached = false;
        
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (!finalPosReached)
        {
            if (experienceToAdd > 0)
            {
                // Each step is measured as a fraction of the bar and converted to experience. With
                // 0.1 per second, a 0.02 s frame and 1000 experience per level, the bar moves
                // 0.002 and 2 experience is used.
                float fillAmountStep = ratioFillPerSecond * Time.deltaTime;
                float experienceStep = fillAmountStep * PF_PlayerData.playerDisplayData.ExperienceNeededToLevelUp;
                experienceToAdd -= experienceStep;
                // The level ends when its experience is used up, not when the float steps of the
                // fill add up to 1, so a gain that exactly completes the level still levels up.
                experienceToLevelUp -= experienceStep;

                if (experienceToLevelUp > 0)
                {
                    displaySlider.fillAmount += fillAmountStep;
                }
                else
                {
                    // Carries the overshoot into the next level: a fill of 0.999 plus a 0.002 step
                    // becomes 0.001 rather than restarting at zero.
                    displaySlider.fillAmount = displaySlider.fillAmount + fillAmountStep - 1;
                    experienceToLevelUp += PF_PlayerData.playerDisplayData.ExperienceNeededToLevelUp;
                    OnSliderEndReached();
                }
            }
            else
            {
                // experienceToAdd can end slightly below zero because the last step isn't trimmed.
                OnFinalDestinationReached();
            }
        }

        // Pressing C replays the level-up effect at any time, independent of the bar.
        if (Input.GetKeyDown(KeyCode.C))
        {
            showLevelUpParticleSystem();
        }
    }
    
    private void OnSliderEndReached()
    {
        if (onSliderEndReachedCallback != null)
        {
            onSliderEndReachedCallback();
        }

        // The level text is read after the callbacks run, so a callback that raises PlayerLevel
        // shows here.
        experienceText.text = PF_PlayerData.playerDisplayData.PlayerLevel.ToString();
    }

    private void OnFinalDestinationReached()
    {
        if (onFinalDestinationReachedCallback != null)
        {
            onFinalDestinationReachedCallback();
        }
        finalPosReached = true;
    }

    void OnDisable()
    {
        // Subtracting a delegate from itself leaves null, so every callback added by Activate is
        // removed and the next Activate starts with none.
        onSliderEndReachedCallback -= onSliderEndReachedCallback;
        onFinalDestinationReachedCallback -= onFinalDestinationReachedCallback;
    }

    private void showLevelUpParticleSystem()
    {
        // The branches differ only in enabling uiPS on first use; both call Simulate with zero
        // time.
        if (!uiPS.enabled)
        {
            uiPS.enabled = true;
            levelUpParticleSystem.Simulate(0.0f);
        }
        else
        {
            levelUpParticleSystem.Simulate(0.0f);
        }
    }
}
