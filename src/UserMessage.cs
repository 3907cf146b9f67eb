/*
 * Frame that Sender.SetUsernameAndSessionId sends with type user and no id.
 */
using System;

[Serializable]
public class UserMessage : NetworkMessage
{
    public string username;
    public string sessionId;
}
