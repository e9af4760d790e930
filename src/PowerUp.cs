/*
 * Base class for timed effects tied to their GameObject's active state. Enabling the object runs a
 * coroutine that calls Activate, waits Duration seconds, then calls Deactivate, which runs the
 * subclass's OnPowerUpDisable and switches the object off. That switch-off, an outside disable or
 * game end triggers OnDisable, which raises OnPowerUpInterrupted and calls Deactivate again.
 * Subclass disable code must therefore tolerate running twice. IsActive is synced over the
 * network, and ActiveSequence holds the owner's scale tweens.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public abstract class PowerUp : Photon.PunBehaviour
{
    protected UnityEngine.Coroutine PowerUpCR;

    public static GUIManager GuiMNGR;
    public GameObject Owner;
    public PlayerManager ownerPlayerController;
    public float Duration;
    public bool IsActive;

    public UnityAction PowerUpGuiAction;
    public UnityAction OnPowerUpInterrupted;

    protected Sequence ActiveSequence;

    protected virtual void Initialize()
    {
    }

    private void Awake()
    {
        // Owner must already be assigned when Awake runs.
        ownerPlayerController = Owner.GetComponent<PlayerManager>();
        // An interruption kills any running tweens and eases the owner back to scale 1.
        OnPowerUpInterrupted += () => { ResetSequence(); };
        GameplayController.Instance.gameEndedEvent.AddListener(Deactivate);
        Initialize();
    }

    private void OnDestroy()
    {
        // The event outlives a player who leaves before the game ends.
        if (GameplayController.Instance != null)
            GameplayController.Instance.gameEndedEvent.RemoveListener(Deactivate);
    }

    protected void OnEnable()
    {
        RestartCoroutine(ref PowerUpCR, EnableCR);
    }
    protected IEnumerator EnableCR()
    {
        Activate();
        yield return new WaitForSeconds(Duration);
        Deactivate();
    }

    protected void Activate()
    {
        IsActive = true;
        if (PowerUpGuiAction != null)
        {
            PowerUpGuiAction.Invoke();
        }
        // Resetting first makes subclass tweens in OnPowerUpEnable append after the return to
        // standard scale.
        ResetSequence();
        OnPowerUpEnable();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(IsActive);
        }
        else
        {
            // Non-owning clients take IsActive from the owner's stream, in the same order it was
            // written.
            this.IsActive = (bool)stream.ReceiveNext();
        }
    }

    protected void OnDisable()
    {
        // This also runs when Deactivate's own SetActive(false) disables the object, after the
        // coroutine has finished.
        if (PowerUpCR != null)
        {
            StopCoroutine(PowerUpCR);
        }
        if (OnPowerUpInterrupted != null)
        {
            OnPowerUpInterrupted.Invoke();
        }
        Deactivate();
    }

    protected void Deactivate()
    {
        IsActive = false;
        OnPowerUpDisable();
        // Switching the object off leads into OnDisable, which repeats the interrupt and
        // deactivation.
        gameObject.SetActive(false);
    }

    protected void RestartCoroutine(ref Coroutine coroutine, Func<IEnumerator> func)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        // func is called here, so each restart gets a fresh iterator rather than resuming an old
        // one.
        coroutine = StartCoroutine(func());
    }

    private void ResetSequence()
    {
        if (ActiveSequence != null)
        {
            ActiveSequence.Kill();
        }
        ActiveSequence = DOTween.Sequence();

        ActiveSequence.Append(StandardStance());
    }

    private Tween StandardStance()
    {
        return Owner.transform.DOScale(1f, 0.25f);
    }

    #region Abstract methods
    protected abstract void OnPowerUpEnable();
    protected abstract void OnPowerUpDisable();
    public abstract string GetName();
    #endregion
}
