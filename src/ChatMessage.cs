/*
 * Network message carrying one chat text in its message field.
 */
using System;

[Serializable]
public class ChatMessage : NetworkMessage
{
    public string message;
}
