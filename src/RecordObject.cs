using System;
using UnityEngine;

/// <summary>
/// One object registered with the Recorder: its transform (and, with RecordRenderer, its
/// renderer's enabled state) for every slot of the recorder's ring, and the live state that is
/// kept around a replay.
/// </summary>
public class RecordObject {

	[Flags]
	public enum RecordFlags {
		RecordDefaults = 1,
		RecordRenderer = 2,
	}

	public Transform transform;
	public RecordFlags flags;
	public Renderer renderer;

	// Local values, so that a child (a ragdoll part, the visual parts) follows its recorded parent.
	Vector3[] positions;
	Quaternion[] rotations;
	bool[] rendererEnabled;

	Vector3 savedPosition;
	Quaternion savedRotation;
	bool savedRendererEnabled;

	public RecordObject(Transform transform, RecordFlags flags, int frames) {
		this.transform = transform;
		this.flags = flags;
		positions = new Vector3[frames];
		rotations = new Quaternion[frames];
		if ((flags & RecordFlags.RecordRenderer) != 0) {
			renderer = transform.GetComponent<Renderer>();
			rendererEnabled = new bool[frames];
		}
	}

	public void Record(int frame) {
		positions[frame] = transform.localPosition;
		rotations[frame] = transform.localRotation;
		if (renderer != null) rendererEnabled[frame] = renderer.enabled;
	}

	public void Play(int frame) {
		transform.localPosition = positions[frame];
		transform.localRotation = rotations[frame];
		if (renderer != null) renderer.enabled = rendererEnabled[frame];
	}

	public void Save() {
		savedPosition = transform.localPosition;
		savedRotation = transform.localRotation;
		if (renderer != null) savedRendererEnabled = renderer.enabled;
	}

	public void Restore() {
		transform.localPosition = savedPosition;
		transform.localRotation = savedRotation;
		if (renderer != null) renderer.enabled = savedRendererEnabled;
	}
}
