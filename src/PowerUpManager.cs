/*
 * Holds a player's power-ups by name and keeps at most one active across the network. Activate and
 * Clear send SetActivePowerUp to all clients. It switches off the current power-up and turns on
 * the named one, or only switches off on "null". Death, and a power-up ending or being interrupted
 * while active, broadcast a clear. Game end deactivates locally. For the local human player, each
 * power-up's start and interruption also drive the GUI timer.
 */
using System;
using System.Linq;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class PowerUpManager : Photon.PunBehaviour
{
    [Serializable]
    public class StringPowerUpDictionary : SerializableDictionaryBase<String, PowerUp> { }
    [SerializeField]
    public StringPowerUpDictionary PowerUps = new StringPowerUpDictionary();
    public PowerUp ActivePowerUp { get; private set; }
    public string powerUpName;

    void Awake()
    {
        // Death broadcasts a clear to all clients.
        this.GetComponent<PlayerManager>().OnPlayerDied.AddListener(Clear);
        InitializePowerUpsGUI();
        InitializePowerUpClearing();
        GameplayController.Instance.gameEndedEvent.AddListener(Deactivate);
    }

    private void OnDestroy()
    {
        // The event outlives a player who leaves before the game ends.
        if (GameplayController.Instance != null)
            GameplayController.Instance.gameEndedEvent.RemoveListener(Deactivate);
    }

    private void InitializePowerUpsGUI()
    {
        var playerController = this.GetComponent<PlayerManager>();
        if (playerController.photonView.isMine && !playerController.isBot)
        {
            var GuiMNGR = FindObjectOfType<GUIManager>();
            PowerUp.GuiMNGR = GuiMNGR;
            foreach (PowerUp powerup in PowerUps.Values)
            {
                // foreach gives each iteration its own powerup variable, so each lambda reports
                // its own duration and name.
                powerup.PowerUpGuiAction += () => GuiMNGR.SetPowerUpTimer(powerup.Duration, powerup.GetName());
                powerup.OnPowerUpInterrupted += () => GuiMNGR.HideTimer();
            }
        }
    }

    private void InitializePowerUpClearing()
    {
        foreach (var powerup in PowerUps.Values)
        {
            // Any power-up that ends or is interrupted while still the active one broadcasts a
            // clear to all clients; one switched off by this manager does not.
            powerup.OnPowerUpInterrupted += () => { if (ActivePowerUp == powerup) Clear(); };
        }
    }

    public void Activate(String PowerUpName)
    {
        // Every client, the sender included, runs the switch; the name must be a key on all of
        // them.
        photonView.RPC("SetActivePowerUp", PhotonTargets.All, PowerUpName);
    }

    public void Clear()
    {
        // The string "null" marks a clear, so no power-up can be stored under that key.
        photonView.RPC("SetActivePowerUp", PhotonTargets.All, "null");
    }
    
    public void Deactivate()
    {
        if (ActivePowerUp != null)
        {
            // Cleared first, so the power-up's OnDisable sees it is no longer the active one.
            PowerUp previous = ActivePowerUp;
            ActivePowerUp = null;
            // Switching off the object runs its OnDisable, which calls its OnPowerUpDisable.
            previous.gameObject.SetActive(false);
        }
    }

    [PunRPC]
    private void SetActivePowerUp(String PowerUpName)
    {
        if (PowerUpName == "null")
        {
          Deactivate();
        }
        else if (PowerUps.ContainsKey(PowerUpName))
        {
          SwitchPowerUp(PowerUpName);
        }
        else
        {
            Debug.LogWarning("There is no PowerUp named as " + PowerUpName);
        }
        // Recorded even for unknown names, so powerUpName may hold a name missing from the
        // dictionary, or "null".
        this.powerUpName = PowerUpName;
    }

    private void SwitchPowerUp(String PowerUpName)
    {
        // Switching to the power-up already active turns it off and on again, which restarts its
        // timer from zero.
        Deactivate();
        PowerUps[PowerUpName].gameObject.SetActive(true);
        // Set after the object is enabled; its OnEnable has already started its coroutine by then.
        ActivePowerUp = PowerUps[PowerUpName];
    }
}
