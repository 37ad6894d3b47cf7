using UnityEngine;

/// <summary>
/// A team: its number, names, ratings 0..100, logo, two kits and two kits derived from them, and
/// the rewarded-video gate of a locked team.
/// </summary>
public class TeamDefinition : ScriptableObject
{
    /// <summary>
    /// Unique team number; the team picker saves it and the stadium is no % 5 + 1.
    /// </summary>
    public int no;
    public string nameTeam;
    public string nameShort;
    public int goal;
    public int defense;
    public int offense;
    public Sprite logo;
    public Color colShirt1;
    public Color colPants1;
    public Color colSocks1;
    public Color colShirt2;
    public Color colPants2;
    public Color colSocks2;
    /// <summary>
    /// Rewarded videos to watch before the team can be picked; 0 = the team is open.
    /// </summary>
    public int videosToUnlock;

    /// <summary>
    /// Third kit: the home kit with shirt and pants colours swapped.
    /// </summary>
    public void CalcAlternativeColor1(ref Color colPants, ref Color colShirt, ref Color colSocks)
    {
        colPants = colShirt1;
        colShirt = colPants1;
        colSocks = colSocks1;
    }

    /// <summary>
    /// Fourth kit: the away kit with shirt and pants colours swapped.
    /// </summary>
    public void CalcAlternativeColor2(ref Color colPants, ref Color colShirt, ref Color colSocks)
    {
        colPants = colShirt2;
        colShirt = colPants2;
        colSocks = colSocks2;
    }

    string watchedVideosKey
    {
        get { return "Team_" + no + "_WatchedVideos"; }
    }

    int watchedVideos
    {
        get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(watchedVideosKey, 0); }
    }

    /// <summary>
    /// True while fewer than videosToUnlock rewarded videos were watched for this team. The
    /// callers' two flags (always false, true) do not change the answer: only watched videos open
    /// the team.
    /// </summary>
    public bool RequiresVideoWatchToUnlock(bool flag1, bool flag2)
    {
        return watchedVideos < videosToUnlock;
    }

    /// <summary>
    /// Counts one watched rewarded video for this team and saves it.
    /// </summary>
    public void IncWatchedVideos()
    {
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(watchedVideosKey, watchedVideos + 1);
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
    }
}
