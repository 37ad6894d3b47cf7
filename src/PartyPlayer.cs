using System;

/// <summary>
/// Goal counters of party mode: this round's and all rounds' goals for each side.
/// </summary>
[Serializable]
public class PartyPlayer
{
    public int goalsSelfRound;
    public int goalsSelfTotal;
    public int goalsOtherRound;
    public int goalsOtherTotal;
}
