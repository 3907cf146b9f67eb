using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's link to its server. Incoming frames are handled here, in Update, on the main
/// thread: answers go to the waiting transaction, the rest to MainScript.
/// </summary>
public class Connection : MonoBehaviour
{
    public WebSocket webSocket;
    public Sender send;

    private MainScript mainScript;
    private List<Action> onDisconnectListeners = new List<Action>();
    private bool wasConnected;
    private string lastError;

    public void Initialize(MainScript mainScript)
    {
        this.mainScript = mainScript;
        this.send = new Sender(this);
    }

    public void Connect()
    {
        this.webSocket = new WebSocket(Config.serverAddress);
        this.webSocket.Connect();
    }

    /// <summary>
    /// A disconnect asked for here does not count as a lost connection.
    /// </summary>
    public void Disconnect()
    {
        this.wasConnected = false;
        if (this.webSocket != null)
        {
            this.webSocket.Close();
        }
    }

    public void Reconnect()
    {
        Disconnect();
        Connect();
    }

    public bool IsConnected()
    {
        return this.webSocket != null && this.webSocket.IsOpen();
    }

    public void ClearMessages()
    {
        if (this.webSocket != null)
        {
            this.webSocket.ClearReceived();
        }
    }

    /// <summary>
    /// MainScript adds its listener anew after every reconnect, as a new lambda; an owner keeps
    /// one listener.
    /// </summary>
    public void AddOnDisconnectListener(Action listener)
    {
        this.onDisconnectListeners.RemoveAll(l => l.Target == listener.Target);
        this.onDisconnectListeners.Add(listener);
    }

    public void RemoveOnDisconnectListener(Action listener)
    {
        this.onDisconnectListeners.Remove(listener);
    }

    void Update()
    {
        if (this.webSocket == null)
        {
            return;
        }

        string frame;
        while ((frame = this.webSocket.RecvString()) != null)
        {
            Handle(frame);
        }

        if (IsConnected())
        {
            this.wasConnected = true;
            this.lastError = null;
        }
        else if (this.wasConnected)
        {
            this.wasConnected = false;
            this.lastError = this.webSocket.error;
            Debug.Log("Connection lost: " + this.lastError);
            foreach (Action listener in this.onDisconnectListeners.ToArray())
            {
                listener();
            }
        }
        else if (this.webSocket.error != null && this.webSocket.error != this.lastError)
        {
            // Retries fail the same way many times a second; each new failure is told once.
            this.lastError = this.webSocket.error;
            Debug.Log("Cannot connect to " + Config.serverAddress + ": " + this.lastError);
        }
    }

    private void Handle(string frame)
    {
        NetworkMessage message = JsonUtility.FromJson<NetworkMessage>(frame);
        switch (message.type)
        {
            case "settings":
                this.mainScript.SetSettings(JsonUtility.FromJson<Settings>(frame));
                break;
            case "state":
                this.mainScript.SetState(JsonUtility.FromJson<CurrentState>(frame));
                break;
            case "ranking":
                this.mainScript.SetRanking(JsonUtility.FromJson<RankingIn>(frame));
                break;
            case "messages":
                this.mainScript.RecieveMessages(JsonUtility.FromJson<MessageIn>(frame));
                break;
            case "motd":
                this.mainScript.OnMessageOfTheDay(JsonUtility.FromJson<MessageOfTheDay>(frame));
                break;
            case "kick":
                this.mainScript.Kick(JsonUtility.FromJson<Kick>(frame));
                break;
            default:
                this.mainScript.GetTransactions().Complete(message.id, frame);
                break;
        }
    }
}
