using System;

/// <summary>
/// Empty fields are left unchanged on the server; the *_fb flags are "1" when the value came from
/// Facebook.
/// </summary>
[Serializable]
public class DataChangeMessage : NetworkMessage
{
    public string phone;
    public string email;
    public string fname;
    public string lname;
    public string facebookId;
    public string fname_fb;
    public string lname_fb;
    public string email_fb;
}
