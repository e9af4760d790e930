/*
 * Draws a debug overlay showing the game time, ping, averaged FPS, the local player's last contact
 * and, optionally, a ranked stats list for each player. Update records one FPS sample per frame
 * into a bounded queue and applies key input. OnGUI rebuilds the whole text from scratch on every
 * call, so the text never accumulates. The bracket keys and the equals and minus keys resize the
 * panel, and 0 toggles the stats list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngameConsole : MonoBehaviour {

    public float queueSizes = 30;
    public float heightIncrement = 5;
    public float widthIncrement = 5;

    Text textField;

    string textOutput;
    Queue<float> fpsQueue;
    float averageFps;

    RectTransform rectTransform;

    bool IsShowingStats = true;

	// Use this for initialization
	void Start () {
        textField = GetComponentInChildren<Text>();

        fpsQueue = new Queue<float>();
        rectTransform = GetComponent<RectTransform>();
    }
    void Update()
    {
        // The check runs before the enqueue, so the queue settles at queueSizes + 1 samples, which
        // is 31 with the default of 30.
        if (fpsQueue.Count > queueSizes)
            fpsQueue.Dequeue();

        // Each sample is an instantaneous rate. A frame lasting 0.02 s adds 50.
        fpsQueue.Enqueue(1.0f / Time.deltaTime);
        
        HandleInput();
    }
    void OnGUI(){
        textOutput = string.Empty;

        ShowTimeStamp();
        ShowPing();
        ShowFPS();
        ShowLastContact();
        if (IsShowingStats)
            ShowPlayersStats();

        textField.text = textOutput;
    }

    //Averages fps values according to queue size
    float CountFps()
    {
        // Plain mean of the queued samples. Samples of 50, 60 and 70 give 60, which ShowFPS then
        // truncates to an int.
        float x = 0.0f;
        foreach (float value in fpsQueue)
        {
            x += value;
        }

        return x / fpsQueue.Count;
    }

    void ShowPing()
    {
        textOutput += "Ping: " + PhotonNetwork.GetPing() + "\n";
    }
    void ShowFPS()
    {
        textOutput += "FPS: " + ((int)CountFps()) + "\n";
    }
    void ShowTimeStamp(){
        textOutput += "Time: " + Time.time + "\n";
    }

    void ShowLastContact()
    {
        // A missing local player, collision handler or contact all throw here and fall back to the
        // "null" line.
        try
        {
            PlayerManager lastContact = null;
            lastContact = PlayerManager.LocalPlayerManagerInstance.playerCollisionHandler.LastPlayerContact;
            textOutput += "LastContact: " + lastContact.transform.name + "\n";
        }
        catch (Exception)
        {
            textOutput += "LastContact: null" + "\n";
        }
    }

    void ShowPlayersStats()
    {
        var sortedPlayers = PunBehaviourSingleton<GameplayController>.Instance.GetSortedPlayers();
        for (int i=0; i< sortedPlayers.Count; ++i)
        {
            // k-d is kills minus deaths, so 5 kills and 2 deaths show as 3.
            textOutput += "\n\n" + ( i + 1) + "." + sortedPlayers[i].name + "\ndt: " + sortedPlayers[i].DeathTime + "\nk-d: " + (sortedPlayers[i].kills - sortedPlayers[i].deaths);
        }
    }

    void HandleInput()
    {
        // GetKey fires on every frame the key is held, so the resize speed depends on the frame
        // rate. Alpha0 uses GetKeyDown so that a held key toggles the stats only once.
        if (Input.GetKey(KeyCode.RightBracket))
        {
            rectTransform.sizeDelta += new Vector2(0, heightIncrement);
        }

        if (Input.GetKey(KeyCode.LeftBracket))
        {
            rectTransform.sizeDelta -= new Vector2(0, heightIncrement);
        }

        if (Input.GetKey(KeyCode.Equals))
        {
            rectTransform.sizeDelta += new Vector2(widthIncrement, 0);
        }

        if (Input.GetKey(KeyCode.Minus))
        {
            rectTransform.sizeDelta -= new Vector2(widthIncrement, 0);
        }

        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            IsShowingStats = !IsShowingStats;
        }
    }
}
