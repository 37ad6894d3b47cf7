using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The save data: a property list kept as Storage.plist in Application.persistentDataPath. It is
/// read when the instance is made and written by Save. The first run records the install date and
/// the install type of the build (GameEngine.buildConfiguration); later runs keep what was
/// recorded. Storage is also saved when the app is paused or left.
/// </summary>
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage>
{
    public enum InstallType
    {
        FREE,
        PAID
    }

    /// <summary>
    /// Raised at the start of Save, so data kept elsewhere can be copied into plist first.
    /// </summary>
    public static event Action beforeSave;

    [HideInInspector]
    public GameEnginePropertyList plist;

    [HideInInspector]
    public InstallType appFirstInstallType;

    [HideInInspector]
    public DateTime installDate;

    string filePath;

    void Awake()
    {
        filePath = Path.Combine(Application.persistentDataPath, "Storage.plist");
        if (File.Exists(filePath))
        {
            plist = GameEnginePropertyList.LoadFromFile(filePath);
            Debug.Log("GameEngineStorage: Loaded " + filePath);
        }
        else
        {
            plist = new GameEnginePropertyList();
        }

        bool firstRun = false;
        if (plist.GetValueForPath("InstallDate") == null)
        {
            plist.setDate("InstallDate", DateTime.Now);
            firstRun = true;
        }
        installDate = plist.getDate("InstallDate", DateTime.Now);

        if (plist.GetValueForPath("AppFirstInstallType") == null)
        {
            plist.setString("AppFirstInstallType", GameEngine.buildConfiguration.installType.ToString());
            firstRun = true;
        }
        appFirstInstallType = (InstallType)Enum.Parse(typeof(InstallType), plist.getString("AppFirstInstallType", InstallType.FREE.ToString()));

        if (firstRun)
        {
            WriteFile();
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            Save();
        }
    }

    void OnApplicationQuit()
    {
        Save();
    }

    public void Save()
    {
        foreach (Action handler in LiveHandlers(beforeSave))
        {
            handler();
        }
        WriteFile();
    }

    void WriteFile()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        plist.SaveToFile(filePath);
    }
}
