/*
 * Registration request that Sender.Register fills, carrying the agreementP, agreementM and
 * agreementR flags and a guest's last round.
 */
using System;

[Serializable]
public class RegisterMessage : NetworkMessage
{
    public string accountId;
    public string sessionId;
    public bool agreementP;
    public bool agreementM;
    public bool agreementR;
    public int trialGameId;
    public float trialScore;
    public string facebookUserId;
}
