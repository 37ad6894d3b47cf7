using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A season, league or tournament with its teams. The asset name identifies it in code,
/// seasonName is what the player sees and what the quick-game picker saves.
/// </summary>
public class SeasonDefinition : ScriptableObject
{
    public string seasonName;
    public List<TeamDefinition> teams;
    public bool isQuickGameEligible;
    public bool isEM;
    public bool isLeague;
    public bool isSeason;
    /// <summary>
    /// Rounds played as a table before the knock-out rounds, in which the top half of the table
    /// plays on; 0 = a table only, no knock-out rounds.
    /// </summary>
    public int groupRounds;
}
