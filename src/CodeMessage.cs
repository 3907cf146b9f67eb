/*
 * Network message carrying one string in its code field.
 */
using System;

[Serializable]
public class CodeMessage : NetworkMessage
{
    public string code;
}
