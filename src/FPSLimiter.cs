/*
 * Sets Application.targetFrameRate to 60, once in Awake and again when Start runs.
 */
using UnityEngine;

public class FPSLimiter : MonoBehaviour {
    public int desiredFPS;
    static public bool deterministic = false;

	void Start () {
        Application.targetFrameRate = 60;
	}
	
	void Awake () {
		Start();
	}
	
	void Update () {
	}
}
