using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instant-replay recorder. Keeps the last Defs.recordFrames frames of the registered objects in a
/// ring, with the sounds logged in each frame, and plays them back one frame per rendered frame.
/// Game.OnPlayback(true) saves the live state (SaveObjects) before a playback and
/// Game.OnPlayback(false) restores it (RestoreObjects) afterwards.
/// </summary>
public class Recorder : MonoBehaviour {

	public List<RecordObject> objects = new List<RecordObject>();
	/// <summary>Frames kept in the ring, at most Defs.recordFrames.</summary>
	public int frameCount;
	public bool isPlaying;

	int frames;
	// Slot that the next RecordNextFrame closes; sounds logged now belong to it.
	int frameIndex;
	int playFrame;
	float recordTime;
	float recordDeltaTime;
	float[] frameTime;
	float[] frameDeltaTime;
	List<AudioClip>[] frameClips;
	List<float>[] frameVolumes;

	void Awake() {
		frames = Defs.recordFrames;
		frameTime = new float[frames];
		frameDeltaTime = new float[frames];
		frameClips = new List<AudioClip>[frames];
		frameVolumes = new List<float>[frames];
		for (int i = 0; i < frames; i++) {
			frameClips[i] = new List<AudioClip>();
			frameVolumes[i] = new List<float>();
		}
	}

	/// <summary>
	/// Recording is on once objects are registered (modes with recordingSupported), and off during
	/// a playback.
	/// </summary>
	bool isRecording {
		get { return objects.Count > 0 && !isPlaying; }
	}

	public void AddObject(Transform t, RecordObject.RecordFlags flags) {
		objects.Add(new RecordObject(t, flags, frames));
	}

	/// <summary>
	/// Takes this frame's match clock and delta time; RecordNextFrame stores them with the objects,
	/// after every Update has moved them.
	/// </summary>
	public void Record(float time, float deltaTime) {
		recordTime = time;
		recordDeltaTime = deltaTime;
	}

	/// <summary>
	/// Captures every object into the current slot and moves on; the oldest frame is overwritten
	/// once the ring is full.
	/// </summary>
	public void RecordNextFrame() {
		frameTime[frameIndex] = recordTime;
		frameDeltaTime[frameIndex] = recordDeltaTime;
		foreach (var recordObject in objects) {
			recordObject.Record(frameIndex);
		}
		frameIndex = (frameIndex + 1) % frames;
		frameCount = Mathf.Min(frameCount + 1, frames);
		frameClips[frameIndex].Clear();
		frameVolumes[frameIndex].Clear();
	}

	public void RecordAudioClip(AudioClip clip, float volume) {
		if (!isRecording) return;
		frameClips[frameIndex].Add(clip);
		frameVolumes[frameIndex].Add(volume);
	}

	public void Reset() {
		frameIndex = 0;
		frameCount = 0;
		isPlaying = false;
		frameClips[0].Clear();
		frameVolumes[0].Clear();
	}

	public void SaveObjects() {
		foreach (var recordObject in objects) {
			recordObject.Save();
		}
	}

	public void RestoreObjects() {
		foreach (var recordObject in objects) {
			recordObject.Restore();
		}
	}

	/// <summary>Ring slot of the i-th kept frame, 0 = oldest.</summary>
	int Slot(int i) {
		return (frameIndex - frameCount + i + frames) % frames;
	}

	/// <summary>Match clock of the i-th kept frame, 0 = oldest.</summary>
	public float GetFrameTime(int i) {
		return frameTime[Slot(i)];
	}

	/// <summary>Seconds of play that the kept frames cover.</summary>
	public float recordedSeconds {
		get {
			float seconds = 0;
			for (int i = 0; i < frameCount; i++) seconds += frameDeltaTime[Slot(i)];
			return seconds;
		}
	}

	/// <summary>
	/// Plays the kept frames from the oldest on, one per frame in LateUpdate; isPlaying turns false
	/// after the newest. Call between Game.OnPlayback(true) and Game.OnPlayback(false).
	/// </summary>
	public void StartPlayback() {
		playFrame = 0;
		isPlaying = frameCount > 0;
	}

	/// <summary>
	/// Runs after every Update, so the recorded state is what the frame shows.
	/// </summary>
	void LateUpdate() {
		if (!isPlaying) return;
		int slot = Slot(playFrame);
		foreach (var recordObject in objects) {
			recordObject.Play(slot);
		}
		for (int i = 0; i < frameClips[slot].Count; i++) {
			AudioSource.PlayClipAtPoint(frameClips[slot][i], Vector3.zero, frameVolumes[slot][i]);
		}
		playFrame++;
		if (playFrame >= frameCount) isPlaying = false;
	}
}
