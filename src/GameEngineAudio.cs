using UnityEngine;

/// <summary>
/// The app's audio: the UI click, the background music source and the active AudioListener.
/// </summary>
public class GameEngineAudio : GameEngineSingleton<GameEngineAudio>
{
    public AudioClip clickClip;

    [HideInInspector]
    public AudioListener audioListener;

    [HideInInspector]
    public AudioSource audioSourceBackground;

    AudioSource audioSourceUI;

    void Awake()
    {
        if (clickClip == null)
            clickClip = Resources.Load<AudioClip>("GameEngine/Click");
        audioSourceBackground = gameObject.AddComponent<AudioSource>();
        audioSourceBackground.loop = true;
        audioSourceUI = gameObject.AddComponent<AudioSource>();
        audioSourceUI.clip = clickClip;
    }

    /// <summary>
    /// Plays the click on the UI source. restart stops a click still playing and starts it
    /// again; without it the click is layered over the one playing.
    /// </summary>
    public void Click(bool restart = true)
    {
        // Without a click sound in the build there is nothing to play.
        if (clickClip == null)
            return;
        if (restart)
        {
            audioSourceUI.Stop();
            audioSourceUI.clip = clickClip;
            audioSourceUI.Play();
        }
        else
        {
            audioSourceUI.PlayOneShot(clickClip);
        }
    }

    public void StopBackgroundMusic()
    {
        audioSourceBackground.Stop();
    }
}
