using UnityEngine;

/// <summary>
/// Build constants, the asset Resources/GameEngine/BuildConfiguration. installType is the way
/// this build is sold; GameEngineStorage records it on the first run as appFirstInstallType.
/// </summary>
public class BuildConfiguration : ScriptableObject
{
    public string gameVersion;
    public string appName;
    public string bundleID;
    public string googleAnalyticsTrackingID;
    public GameEngineStorage.InstallType installType = GameEngineStorage.InstallType.FREE;
}
