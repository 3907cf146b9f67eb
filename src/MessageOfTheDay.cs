/*
 * Holds the lines of a message of the day as a string array.
 */
using System;

[Serializable]
public class MessageOfTheDay
{
    public string[] messages;
}
