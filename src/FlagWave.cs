using UnityEngine;

public class FlagWave : MonoBehaviour {
	public int startAngle;
	Vector3 org;
	float start;
	float ang;
	// Use this for initialization
	void Start () {
		org = transform.localRotation.eulerAngles;
		// The start angle gives each flag its own phase so flags don't wave in sync.
		start = startAngle*Mathf.Deg2Rad;
	}
	
	// Update is called once per frame
	void Update () {
		ang += Time.unscaledDeltaTime*8f;
		// Sway swings between 0 and 2 degrees about the original z rotation, using unscaled time
		// so it keeps moving while paused.
		transform.localRotation = Quaternion.Euler(org.x,org.y,org.z+Mathf.Sin(start+ang)+1f);
	}
}
