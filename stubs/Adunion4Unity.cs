// Stand-in for the Adunion4Unity ad network SDK (outside code). The network is not rebuilt: a
// full-screen ad request is recorded in the stand-in-only static list Adunion4Unity.fullAdRequests
// (cleared on Host.resetting) and printed through Debug.Log; nothing is shown.
using System.Collections.Generic;
using UnityEngine;

public class Adunion4Unity
{
    static readonly Adunion4Unity instance = new Adunion4Unity();

    /// <summary>Stand-in only: the ids passed to AndroidFullAd, in order.</summary>
    public static readonly List<string> fullAdRequests = new List<string>();

    static Adunion4Unity()
    {
        Host.resetting += () => fullAdRequests.Clear();
    }

    public static Adunion4Unity Instance { get { return instance; } }

    public void AndroidFullAd(string id)
    {
        fullAdRequests.Add(id);
        Debug.Log("Adunion4Unity: full-screen ad requested, id " + id + " (no ad network here)");
    }
}
