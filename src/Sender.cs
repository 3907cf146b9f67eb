/*
 * Turns game actions into JSON frames and writes them to the connection's WebSocket. Request
 * stamps the message type and the next id, then sends the message and hands the same object back.
 * All the other public methods go straight to Send, so their id stays at the default 0, which
 * Request never hands out. Register and LoginDatachange pass Facebook ids through FacebookIdHash,
 * while Login sends its Facebook id exactly as given.
 */
using UnityEngine;

/// <summary>
/// Builds and sends the game's requests. Requests whose answer is awaited get an id and are
/// returned, so that Transactions can match the answer to them.
/// </summary>
public class Sender
{
    private Connection connection;
    private int lastId;

    public Sender(Connection connection)
    {
        this.connection = connection;
    }

    private T Request<T>(T message, string type) where T : NetworkMessage
    {
        message.type = type;
        // Pre-increment: lastId starts at 0, so the first request gets id 1, the second gets 2,
        // and so on.
        message.id = ++lastId;
        Send(message);
        // The same instance is returned, so the caller sees the type and id that were just set on
        // it.
        return message;
    }

    private void Send(NetworkMessage message)
    {
        // WebSocket.SendString silently drops the frame when the socket is not open, so a request
        // sent then is never answered.
        connection.webSocket.SendString(JsonUtility.ToJson(message));
    }

    /// <summary>
    /// A Facebook id travels only as its MD5, as the Facebook login sends it.
    /// </summary>
    private static string FacebookIdHash(string facebookId)
    {
        // A null or empty id passes through unchanged instead of being hashed.
        return string.IsNullOrEmpty(facebookId) ? facebookId : Utils.MD5Cipher(facebookId);
    }

    public VersionOut GetVersion(string version)
    {
        return Request(new VersionOut() { version = version }, "version");
    }

    public LoginMessage Login(string username, string sessionId, string facebookId, bool isTrial)
    {
        // The Facebook id is sent exactly as given; it does not go through FacebookIdHash as it
        // does in Register and LoginDatachange.
        return Request(new LoginMessage() { login = username, sessionId = sessionId, facebookUserId = facebookId, isTrial = isTrial }, "login");
    }

    public RegisterMessage Register(string username, string password, bool agreementP, bool agreementM, bool agreementR, int trialGameId, float trialScore, string facebookUserId)
    {
        // The password itself is never sent: Utils.GenerateSessionID hashes it together with the
        // name into sessionId.
        return Request(new RegisterMessage()
        {
            accountId = username,
            sessionId = Utils.GenerateSessionID(username, password),
            agreementP = agreementP,
            agreementM = agreementM,
            agreementR = agreementR,
            trialGameId = trialGameId,
            trialScore = trialScore,
            facebookUserId = FacebookIdHash(facebookUserId)
        }, "register");
    }

    public DataChangeMessage LoginDatachange(string phone, string email, string firstName, string lastName, string facebookId, string firstNameFromFacebook, string lastNameFromFacebook, string emailFromFacebook)
    {
        // Only facebookId is hashed; the fname_fb, lname_fb and email_fb strings go out exactly as
        // given.
        return Request(new DataChangeMessage()
        {
            phone = phone,
            email = email,
            fname = firstName,
            lname = lastName,
            facebookId = FacebookIdHash(facebookId),
            fname_fb = firstNameFromFacebook,
            lname_fb = lastNameFromFacebook,
            email_fb = emailFromFacebook
        }, "datachange");
    }

    public void SetUsernameAndSessionId(string username, string sessionId)
    {
        // Sent without an id, so no transaction can be matched to any answer it gets.
        Send(new UserMessage() { type = "user", username = username, sessionId = sessionId });
    }

    public void UnSetUsernameAndSessionId()
    {
        Send(new NetworkMessage() { type = "unuser" });
    }

    public void AskForState()
    {
        // Sent without an id, so any state frame that comes back is not tied to this particular
        // call.
        Send(new NetworkMessage() { type = "state" });
    }

    public void Ranking()
    {
        Send(new NetworkMessage() { type = "ranking" });
    }

    public void Result(float profit)
    {
        Send(new ResultMessage() { type = "result", profit = profit });
    }

    public void Message(string text)
    {
        Send(new ChatMessage() { type = "message", message = text });
    }

    public void ConfirmCode(string code)
    {
        Send(new CodeMessage() { type = "code", code = code });
    }

    public void ConfirmPhoneRequirement()
    {
        Send(new NetworkMessage() { type = "confirmphone" });
    }

    public void ConfirmEmailRequirement()
    {
        Send(new NetworkMessage() { type = "confirmemail" });
    }
}
