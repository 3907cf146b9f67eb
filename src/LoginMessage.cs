/*
 * Login request that Sender.Login fills, types as login and sends with an id.
 */
using System;

[Serializable]
public class LoginMessage : NetworkMessage
{
    public string login;
    public string sessionId;
    public string facebookUserId;
    public bool isTrial;
}
