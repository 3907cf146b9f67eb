/*
 * Chat frames parsed as an array of messages, each pairing a sender with its text.
 */
using System;

[Serializable]
public class MessageIn
{
    public Message[] messages;

    [Serializable]
    public class Message
    {
        public string from;
        public string message;
    }
}
