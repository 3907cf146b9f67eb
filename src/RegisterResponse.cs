/*
 * Holds the single integer code parsed from a registration answer frame.
 */
using System;

[Serializable]
public class RegisterResponse
{
    public int code;
}
