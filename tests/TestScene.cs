using System;
using System.IO;
using UnityEngine;

public static class TestScene
{
    /// <summary>
    /// A fresh engine, a save folder of its own (a new one unless given) and the host's prefabs,
    /// as when the program starts.
    /// </summary>
    public static string Fresh(string dir = null)
    {
        Host.Reset();
        if (dir == null) dir = Path.Combine(Path.GetTempPath(), "gametests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        ServicePrefabs.Register();
        UnityEngine.Random.InitState(1);
        return dir;
    }

    /// <summary>
    /// The runner's match scene between teams 0 and 1, with the profile set as the menus would.
    /// </summary>
    public static Game StartMatch(string gameMode, int players)
    {
        Fresh();
        PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
        pp.selectedGameModeDefinition = Resources.Load<GameModeDefinition>("GameModes/" + gameMode);
        pp.selectedTeam1 = pp.GetTeamByUniqueId(0);
        pp.selectedTeam2 = pp.GetTeamByUniqueId(1);
        pp.level = 1;
        pp.time = 4;
        pp.demo = players == 0;
        pp.players = players;
        for (int i = 0; i < pp.playersTeam.Length; i++) pp.playersTeam[i] = i < players ? Game.Team.Team1 : Game.Team.NotSet;
        pp.returnToMenuAfterGame = "MenuGameModeQuickGame";
        return MatchScene.Build();
    }
}
