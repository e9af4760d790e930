using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// This class manages the dialog canvas - the canvas that contains all the popup dialogs
/// for the people menu.
/// </summary>
public class DialogCanvasController : Singleton<DialogCanvasController>
{
    public ConfirmationPromptController confirmPrompt;
    public LoadingPromptController loadingPrompt;
    public ErrorPromptController errorPrompt;
    public TransitionalController transitional;
    public NamePromptController namePrompt;
    public AccountPanelController accountPanel;
    public GameModePanel gameModePanel;
    public InfoDialog infoDialog;
    public AchievementView achievementView;
    public AchievementView smallAchievementView;

    public Image shade;

    /// <summary>
    /// Rest alpha of the shade, read from its inspector colour in Start; ShadeOn tweens back up to
    /// this value.
    /// </summary>
    private float activeShadeAlpha;
    // time it take the shade to tween in seconds
    public float shadeTweenDuration = 0.75f;

    //these two lists complement each other, element i in the second one dictates if element i of shadedObjects is hideable on a shade click
    private List<PopupWindow> shadedObjects = new List<PopupWindow>();
    /// <summary>
    /// Must stay the same length as shadedObjects. ShadeOn adds to both lists and ShadeOff removes
    /// the same index from both, so the last entry of each belongs to the topmost shaded popup.
    /// </summary>
    private List<bool> shadedObjectsHideability = new List<bool>();
    /// <summary>
    /// Non-null while the timeout coroutine runs, so only one such coroutine exists at a time.
    /// </summary>
    private Coroutine _timeOutCallback;
    private List<OutgoingAPICounter> waitingOnRequests = new List<OutgoingAPICounter>();
    /// <summary>
    /// Seconds of Time.time after which an outstanding request counts as timed out.
    /// </summary>
    private float timeOutLength = 10f;

    /// <summary>
    /// Fired only when the timeout coroutine ends, which is up to a second after the last request
    /// closes.
    /// </summary>
    public static UnityEvent allRequestsFinished = new UnityEvent();

    #region MonoBehaviourCallbacks

    private void OnEnable()
    {
        // Subscribed on enable and removed on disable, so callbacks never reach a disabled
        // controller.
        PF_Bridge.OnPlayfabCallbackSuccess += HandleCallbackSuccess;
        PF_Bridge.OnPlayFabCallbackError += HandleCallbackError;
    }

    private void OnDisable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess -= HandleCallbackSuccess;
        PF_Bridge.OnPlayFabCallbackError -= HandleCallbackError;
    }

    void Start()
    {
        // Must read the alpha before it is zeroed below, or the shade would fade in to nothing.
        activeShadeAlpha = shade.color.a;

        Color c = shade.color;
        c.a = 0;
        shade.color = c;

        // Each shaded popup clears its own shade entry when it starts hiding, whether it closes
        // itself or the shade is clicked.
        gameModePanel.onHidingStarted.AddListener(() =>
        {
            ShadeOff(gameModePanel);
        });

        confirmPrompt.onHidingStarted.AddListener(() =>
        {
            ShadeOff(confirmPrompt);
        });

        namePrompt.onHidingStarted.AddListener(() =>
        {
            ShadeOff(namePrompt);
        });

        errorPrompt.onHidingStarted.AddListener(() =>
        {
            ShadeOff(errorPrompt);
        });

        infoDialog.onHidingStarted.AddListener(() =>
        {
            ShadeOff(infoDialog);
        });

        achievementView.onHidingStarted.AddListener(() =>
        {
            ShadeOff(achievementView);
        });

        smallAchievementView.onHidingStarted.AddListener(() =>
        {
            ShadeOff(smallAchievementView);
        });
    }

    #endregion /* MonoBehaviourCallbacks */


    #region PublicFunctions

    /// <summary>
    /// Can be used to hide all dialogs (ex.: when switching pages in the people menu).
    /// </summary>
    public void HideAll()
    {
        // The game mode panel, the transitional and the loading prompt are left as they are.
        confirmPrompt.Hide();
        errorPrompt.Hide();
        namePrompt.Hide();
        infoDialog.Hide();
        achievementView.Hide();
        smallAchievementView.Hide();
    }

    /// <summary>
    /// Raises a prompt with a title, message, and a response callback action returning a bool to difind the user response.
    /// </summary>
    public void RequestConfirmationPrompt(string title, string message, UnityAction<bool> responseCallback, bool withShade)
    {
        // While a confirmation is open, further requests are dropped and their callbacks are never
        // invoked.
        if (!confirmPrompt.gameObject.activeSelf)
        {
            confirmPrompt.Show(title, message, responseCallback);
            AudioManager.Instance.Play("PopUp", 1);

            if (withShade)
            {
                // Not hideable, so clicking the shade can't dismiss the prompt without an answer.
                ShadeOn(confirmPrompt, false);
            }
        }
    }

    public void RequestTransitional(UnityAction onFadeInCallback)
    {
        transitional.Show(onFadeInCallback);
    }

    public void HideTransitional(UnityAction onFadeOutCallback)
    {
        transitional.Hide(onFadeOutCallback);
    }

    /// <summary>
    /// Raises a prompt with a callback action returning a string to define the new person's name.
    /// </summary>
    public void RequestNamePrompt(
        UnityAction<string> onConfirmCallback, int maxLength, string startingText, UnityEvent closingEvent, bool withShade = true)
    {
        // There is no already-open check here; the prompt listens to closingEvent once however often
        // it is raised.
        namePrompt.Show(onConfirmCallback, maxLength, startingText, closingEvent);
        if (withShade)
        {
            ShadeOn(namePrompt, false);
        }
    }

    /// <summary>
    /// Raises an error message dialog with a title and a body.
    /// </summary>
    public void RequestErrorPrompt(string title, string body, bool withShade = true, UnityAction onHidden = null)
    {
        // While an error is shown, new errors are dropped along with their onHidden action.
        if (!errorPrompt.gameObject.activeSelf)
        {
            errorPrompt.Show(title, body);
            errorPrompt.currentOnHideAction = onHidden;
            if (withShade)
            {
                ShadeOn(errorPrompt, true);
            }
        }
    }

    /// <summary>
    /// Hides the error prompt.
    /// </summary>
    public void HideErrorPrompt(float delay)
    {
        // Only an exact zero hides immediately; any other delay hides on a later frame through a
        // coroutine.
        if (delay == 0)
        {
            errorPrompt.Hide();
        }
        else
        {
            StartCoroutine(HideErrorPromptAfterDelay(delay));
        }
    }

    /// <summary>
    /// Raises an info dialog with a title and a body.
    /// </summary>
    public void RequestInfoDialog(string title, string body, bool isHideable = false, bool withShade = false)
    {
        infoDialog.Show(title, body, isHideable);
        if (withShade)
        {
            ShadeOn(infoDialog, isHideable);
        }
    }

    /// <summary>
    /// Hides the info dialog.
    /// </summary>
    public void HideInfoDialog(float delay)
    {
        if (delay == 0)
        {
            infoDialog.Hide();
        }
        else
        {
            StartCoroutine(HideInfoDialogAfterDelay(delay));
        }
    }

    /// <summary>
    /// Raises the game mode pannel with the callbacks for the DM and RR modes.
    /// </summary>
    public void RequestGameModePanel(UnityAction onDeathmatchChosen, UnityAction onRamRoyaleChosen, bool withShade)
    {
        gameModePanel.Show(onDeathmatchChosen, onRamRoyaleChosen);
        if (withShade)
        {
            ShadeOn(gameModePanel, true);
        }
    }

    /// <summary>
    /// Hides the game mode pannel.
    /// </summary>
    public void HideGameModePanel()
    {
        gameModePanel.Hide();
    }


    /// <summary>
    /// Raises the achievement view with the specified achievement name, image and description
    /// </summary>
    public void RequestAchievementView(string orderName, Sprite image, string description, bool withShade)
    {
        //Test if already opened
        if (achievementView.gameObject.activeInHierarchy)
        {
            // Queued until the current view closes. Several queued requests are shown one at a
            // time, because each one rechecks the view after it wakes.
            StartCoroutine(
                DelayAchievementView(
                        orderName,
                        image,
                        description,
                        withShade
                    )
                );
        }
        else
        {
            achievementView.Show(orderName, image, description);
            if (withShade)
            {
                ShadeOn(achievementView, true);
            }
        }
    }

    /// <summary>
    /// Will wait till the current achievment view finishes before requesting the new one
    /// </summary>
    public IEnumerator DelayAchievementView(string orderName, Sprite image, string description, bool withShade)
    {
        while (achievementView.gameObject.activeInHierarchy)
        {
            yield return null;
        }
        RequestAchievementView(orderName, image, description, withShade);
    }

    /// <summary>
    /// Raises the small achievement view with the specified message
    /// </summary>
    public void RequestSmallAchievementView(string orderName, Sprite image, string description, float time)
    {
        //Test if already opened
        if (smallAchievementView.gameObject.activeInHierarchy)
        {
            StartCoroutine(
                DelaySmallAchievementView(
                    orderName,
                    image,
                    description,
                    time
                )
            );
        }
        else
        {
            smallAchievementView.Show(orderName, image, description);
            // If time <= 0, the countdown coroutine hides the view at once, in the same call as
            // Show.
            StartCoroutine(TurnOffSmallAchievementViewAfterTime(time));
        }
    }

    /// <summary>
    /// Will wait for the old small achievement view to tick through it's time before requesting the new one
    /// </summary>
    private IEnumerator DelaySmallAchievementView(string orderName, Sprite image, string description, float time)
    {
        while (smallAchievementView.gameObject.activeInHierarchy)
        {
            yield return null;
        }
        RequestSmallAchievementView(orderName, image, description, time);
    }

    /// <summary>
    /// Turns the small achievement view off after the time
    /// </summary>
    private IEnumerator TurnOffSmallAchievementViewAfterTime(float time)
    {
        // Counts down scaled frame time, so the countdown stops while Time.timeScale is 0.
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        smallAchievementView.Hide();
    }

    #endregion /* PublicFunctions */


    #region PrivateFunctions

    // shades the background
    // hideable refers to wether or not the dialog can be dismissed by clicking the shade
    private void ShadeOn(PopupWindow activator, bool hideable)
    {
        // A popup that is already shaded is ignored, and its first hideability flag is kept.
        if (!shadedObjects.Contains(activator))
        {
            if (shadedObjects.Count == 0)
            {
                // A fade-out still running would deactivate the shade when it ends, so it stops.
                DOTween.Kill(shade);
                // Activate before tweening, or the fade-in would not be visible.
                shade.gameObject.SetActive(true);
                Color c = shade.color;
                c.a = activeShadeAlpha;
                shade.DOColor(c, shadeTweenDuration).SetEase(Ease.InOutQuad);
            }
            shadedObjects.Add(activator);
            shadedObjectsHideability.Add(hideable);
            Debug.Log("shade on" + shadedObjects.Count);
        }
    }
    // removes the shade behind the current dialog
    private void ShadeOff(PopupWindow activator)
    {
        // The fade-out starts when the popup hiding is the last shaded one; an unshaded popup leaves
        // the shade under the others. The shade is deactivated only when the tween completes.
        if (shadedObjects.Count == 1 && shadedObjects[0] == activator)
        {
            Color c = shade.color;
            c.a = 0f;
            shade.DOColor(c, shadeTweenDuration).SetEase(Ease.InQuad).OnComplete(() => {
                shade.gameObject.SetActive(false);
            });
        }
        // A popup that was never shaded leaves both lists unchanged.
        int index = shadedObjects.IndexOf(activator);
        if (index >= 0)
        {
            shadedObjects.RemoveAt(index);
            shadedObjectsHideability.RemoveAt(index);
        }
        Debug.Log("shade off" + shadedObjects.Count);
    }

    /// <summary>
    /// Will hide the topmost hideable element when the shade is pressed
    /// </summary>
    public void ShadeClicked()
    {
        // Only the topmost entry is consulted; if it is not hideable, clicks do nothing even when
        // lower popups are hideable.
        if (shadedObjects.Count > 0 && shadedObjectsHideability[shadedObjectsHideability.Count - 1])
        {
            shadedObjects[shadedObjects.Count - 1].Hide();
        }
    }

    private IEnumerator HideErrorPromptAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        errorPrompt.Hide();
    }

    private IEnumerator HideInfoDialogAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        infoDialog.Hide();
    }

    #endregion /* PrivateFunctions */


	#region PlayfabCallbacks

	public void RequestLoadingPrompt(PlayFabAPIMethods method)
    {
        // The spinner is raised only when the count goes from zero to one. Every call adds an
        // entry, even for a method that is already pending.
        if (waitingOnRequests.Count == 0)
        {
            loadingPrompt.RaiseLoadingPrompt();
        }
        //Detail the outgoing call so we can timeout if a prompt takes too long to close.  
        //This way the appropriate menu can be loaded.
        waitingOnRequests.Add(new OutgoingAPICounter {
            method = method,
            outgoingGameTime = Time.time
        });

        if (_timeOutCallback == null)
            _timeOutCallback = StartCoroutine(OutgoingApiTimeoutCallback());
    }

	public void RequestAccountPanel(string name)
	{
		accountPanel.Show(name);
	}

	/// <summary>
	/// Currently closes the player only prompts (i.e. "Loading..." or "Logging in/out...")
	/// Assumes the API methods complete in order, because we can only have one prompt open at a time.
	/// </summary>
	public void CloseLoadingPrompt(PlayFabAPIMethods method)
	{
        //Search through all outgoing calls 
        var prompts = waitingOnRequests.FindAll(i => i.method == method);

        //Take the most recently added loading prompt
        OutgoingAPICounter prompt = null;
        // Picks the newest entry for this method; on equal times the first one in the list is
        // kept.
        for (int i = 0; i < prompts.Count; i++)
        {
            if (prompt != null)
            {
                if (prompts[i].outgoingGameTime > prompt.outgoingGameTime)
                    prompt = prompts[i];
            }
            else
                prompt = prompts[i];
        }

        //Once picked close it out if it exists.
        if (prompt != null)
        {
            // The spinner closes once no other request is pending. An unmatched method changes
            // nothing.
            waitingOnRequests.Remove(prompt);
            if (waitingOnRequests.Count == 0)
                loadingPrompt.CloseLoadingPrompt();
        }
    }

    public void CloseLoadingPromptAfterError()
    {
        // Once the list is empty, the timeout coroutine exits at its next check and fires
        // allRequestsFinished.
        waitingOnRequests.Clear();
        loadingPrompt.CloseLoadingPrompt();
    }


    // Message style is defining what game state the callback method was called in. (ex/ if it was called during login or changing scene.)
    public void HandleCallbackError(string details, PlayFabAPIMethods method, MessageDisplayStyle style)
    {
        // Error style shows the error prompt directly, with no shade and no already-open check,
        // and drops every pending request. Other styles close only this method's request.
        if (style== MessageDisplayStyle.error)
        {
            string message = string.Format("CALLBACK ERROR: {0}: {1}", method, details);
            errorPrompt.Show("Error", message);
            CloseLoadingPromptAfterError();
		}
        else 
        {
            CloseLoadingPrompt(method);
            Debug.Log(string.Format("CALLBACK ERROR: {0}: {1}", method, details));

		}
	}


    public void HandleCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle style)
    {
        CloseLoadingPrompt(method);
    }

    #endregion /* PlayfabCallbacks */


    #region APITimeout

    /// <summary>
    /// Will prompt the user with a confirmation to either reload the scene on time out.
    /// </summary>
    private IEnumerator OutgoingApiTimeoutCallback()
    {
        while (waitingOnRequests.Count > 0)
        {
            for (int i = 0; i < waitingOnRequests.Count; i++)
            {
                // Entries are checked once a second, so a timeout is seen between 10 and about 11
                // seconds after the request. The entry is not removed here.
                if (Time.time > waitingOnRequests[i].outgoingGameTime + timeOutLength)
                {
                    // The method is copied out because the list may have changed by the time the
                    // player answers.
                    var capturedDetails = waitingOnRequests[i].method;
                    PF_Bridge.RaiseCallbackError($"API Call: {waitingOnRequests[i].method} Timed out after {timeOutLength} seconds.", 
                        waitingOnRequests[i].method, MessageDisplayStyle.error );

                    UnityAction<bool> confirmTimeOut = delegate (bool response)
                    {
                        // Cancel (false) reloads the scene; accept leaves everything as it is.
                        if (!response)
                        {
                            Debug.LogErrorFormat("Reloading scene due {0} API timing out.", capturedDetails);
                            SceneController.Instance.ReloadCurrentScene();
                        } //else the player waits with a chance that the state of things might update.
                    };

                    RequestConfirmationPrompt("Caution! Bravery Required!", 
                         $"API Call: {capturedDetails} Timed out. \n\tACCEPT: To proceed, may cause client instability. \n\tCANCEL: To reload this scene and hope for the best.", 
                        confirmTimeOut,true );
                }
            }

            Debug.Log(((int)Time.time % 2 == 0) ? "Tick": "Tock");
            yield return new WaitForSeconds(1f);
        }

        //The CR is completed we clear this field to allow us to run again
        _timeOutCallback = null;
		allRequestsFinished.Invoke();
    }

    public bool IsAnyAPIRequestOngoing()
	{
        return (waitingOnRequests.Count != 0);
	}
	#endregion /* APITimeout */
}
