/*
 * Holds the single integer code parsed from a datachange answer frame.
 */
using System;

[Serializable]
public class DataChangeResponse
{
    public int code;
}
