/*
 * Fields read from a login answer: a data string and a username.
 */
using System;

[Serializable]
public class LoginResponse
{
    public string data;
    public string username;
}
