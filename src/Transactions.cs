using System;
using System.Collections.Generic;

/// <summary>
/// Requests waiting for their answer, by the id the answer repeats.
/// </summary>
public class Transactions
{
    private Dictionary<int, Transaction> pending = new Dictionary<int, Transaction>();

    public void NewTransaction<T>(T message, Action<Transaction> onResponse) where T : NetworkMessage
    {
        pending[message.id] = new Transaction(message, onResponse);
    }

    /// <summary>
    /// Returns false when no request waits for this id.
    /// </summary>
    public bool Complete(int id, string response)
    {
        Transaction transaction;
        if (!pending.TryGetValue(id, out transaction))
        {
            return false;
        }
        pending.Remove(id);
        transaction.Complete(response);
        return true;
    }
}
