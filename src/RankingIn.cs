/*
 * A titled ranking, parsed as records that pair a user name with a float score.
 */
using System;

[Serializable]
public class RankingIn
{
    public string title;
    public Record[] data;

    [Serializable]
    public class Record
    {
        public string user;
        public float score;
    }
}
