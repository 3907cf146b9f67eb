/*
 * Settings frame fields that User.SetSettings copies onto the user; here the *_fb flags are
 * booleans, while DataChangeMessage sends them as strings.
 */
using System;

[Serializable]
public class Settings
{
    public int warmupTime;
    public int gameTime;
    public int resultTime;
    public int balance;
    public bool fb_connected;
    public string fname;
    public string lname;
    public string email;
    public string phone;
    public bool phone_confirmed;
    public bool email_confirmed;
    public double hours_till_email_resend;
    public bool fname_fb;
    public bool lname_fb;
    public bool email_fb;
}
