/*
 * Pairs a sent request with the callback that handles its answer. Complete stores the raw answer
 * text and then calls the callback, which reads the text back through GetResponseMessage; the text
 * is parsed again on every call.
 */
using System;
using UnityEngine;

public class Transaction
{
    private NetworkMessage message;
    private Action<Transaction> onResponse;
    private string response;

    public Transaction(NetworkMessage message, Action<Transaction> onResponse)
    {
        this.message = message;
        this.onResponse = onResponse;
    }

    public void Complete(string response)
    {
        this.response = response;
        onResponse(this);
    }

    /// <summary>
    /// The request as it was sent; changes to it are kept.
    /// </summary>
    public T GetMessage<T>() where T : NetworkMessage
    {
        return (T)message;
    }

    public T GetResponseMessage<T>()
    {
        return JsonUtility.FromJson<T>(response);
    }
}
