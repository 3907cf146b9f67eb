/*
 * Frame that Sender.Result fills with a profit and sends without assigning an id.
 */
using System;

[Serializable]
public class ResultMessage : NetworkMessage
{
    public float profit;
}
