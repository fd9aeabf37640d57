/*
 * Serializable data pairing a card id string with an integer level.
 */
using System;

[Serializable]
public class OpponentTeamCard
{
    public string id;
    public int lvl;
}
