/*
 * Drives the match ball as a Rigidbody. The kick methods turn a target point and power into a
 * velocity and pass it to setAcceleration, which clears the flight flags and turns physics back
 * on. Each FixedUpdate either pins the ball kinematically at fixedPos or lets it fly with extra
 * spin, then places the shadows, fades the trail and rebuilds the ground preview. The position and
 * velocity stored at the end of each step feed the next step's rolling rotation and the damping on
 * lawn bounces. Collisions, matched by object name, play sounds and set hitPole and bounce.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
	public float speed;
	public Vector3 fixedPos;
	public float fixedHeight;
	public const int PREV_STEPS = 60;
	Game game;
	PlayerProfile pp;
	Quaternion shadowRot1;
	Quaternion shadowRot2;
	public float flyTime = 0f;
	public Transform shadow1;
	public Transform shadow2;
	public Transform landspot;

	Quaternion landspotRot;
	Rigidbody rigid;

	public float x {get{return transform.position.x;}set{transform.position = new Vector3(value,transform.position.y,transform.position.z);}}
	public float y {get{return transform.position.y;}set{transform.position = new Vector3(transform.position.x,value,transform.position.z);}}
	public float z {get{return transform.position.z;}set{transform.position = new Vector3(transform.position.x,transform.position.y,value);}}
	/// <summary>
	/// Despite their names, these read and write Rigidbody velocity components. Each setter
	/// rebuilds the vector, so the other two components keep their values.
	/// </summary>
	public float accX{get{return rigid.velocity.x;}set{rigid.velocity = new Vector3(value,rigid.velocity.y,rigid.velocity.z);}}
	public float accY{get{return rigid.velocity.y;}set{rigid.velocity = new Vector3(rigid.velocity.x,value,rigid.velocity.z);}}
	public float accZ{get{return rigid.velocity.z;}set{rigid.velocity = new Vector3(rigid.velocity.x,rigid.velocity.y,value);}}

	Color trailTargetColor;

	public const float HardShot = 50f;

	public Vector3 pos3dPrev;
	public Vector3 dir;
	public bool hitPole = false;

	public bool bounce = false;
	public Vector2 accPrev;
	public Vector3[] preview;
	ParticleSystem grasParticle;

	[Header("Audio Clips")]
	public AudioClip audioClipBallKick;
	public AudioClip audioClipBallBounce;
	public AudioClip audioClipBallPole;
	public AudioClip audioClipBallNet;
	public AudioClip audioClipBallStop;
	

	void Awake(){
		preview = new Vector3[PREV_STEPS];
		// Needs scene objects named "Game" and "GrasParticle". The shadow rotations cached here
		// are written back onto the shadows every physics step.
		game = (Game) GameObject.Find("Game").GetComponent(typeof(Game));
		pp = GameEngineSingleton<PlayerProfile>.Instance;
		rigid = GetComponent<Rigidbody>();
		rigid.maxAngularVelocity = 20;
		shadowRot1 = shadow1.rotation;
		shadowRot2 = shadow2.rotation;
		landspotRot = landspot.rotation;
		grasParticle = GameObject.Find("GrasParticle").GetComponent<ParticleSystem>();
	}

	public void reset(float px,float py,float pz){
		flyTime = 0;
		hitPole = false;
		bounce = false;
		transform.position = new Vector3(px,py,pz);
		rigid.velocity = Vector3.zero;
		rigid.angularVelocity = Vector3.zero;
		trailTargetColor = Color.white;
		// A zero fixedPos means the ball is not pinned, so FixedUpdate hands control back to
		// physics.
		fixedPos = Vector3.zero;
		speed = 0f;
	}

	public void setAcceleration(float accX, float accY, float accZ){
		flyTime = 0;
		hitPole = false;
		bounce = false;
		fixedPos = Vector3.zero;
		rigid.isKinematic = false;
		rigid.velocity = new Vector3(accX,accY,accZ);
		doPreviews();
	}

	public void shotTo(float xx,float zz, float power, bool header = false, bool overGoal = false){
		float unmodp = power;
		// Example: power 1 gives a horizontal speed of 30 toward the target and an upward speed of
		// 15 (0 for a header), plus 10 when overGoal is set. A target at the ball's own position
		// normalizes to a zero direction and leaves only the vertical part.
		power *= 30f;
		dir = new Vector3(xx-transform.position.x,0,zz-transform.position.z);
		dir.Normalize();
		
		
		float yPower = header ? 0 : 15f;
		setAcceleration(dir.x*power,yPower + (overGoal?10:0),dir.z*power);

		Game.PlayRecordableAudioClip(audioClipBallKick, Vector3.zero, unmodp);
	}

	public void passTo(float xx,float zz,float power,bool toHead = false, bool playSound = true){
		float unmodp = power;
		dir = new Vector3(xx-transform.position.x,0,zz-transform.position.z);
		// Example: a target 20 away with power 1 gives dd 20. yy starts at 5, and 5 more is added
		// for the distance over 15, making 10. Power is then 20 + 18 - 7.5 = 30.5, so more loft
		// lowers the horizontal speed. Targets beyond 25 are treated as 25.
		float dd = Mathf.Clamp(dir.magnitude,0,25);
		float yy = Mathf.Clamp(-7 + power*12f,0,15);
		if (dd > 15) yy += Mathf.Clamp(dd - 15, 0, 15); 
		if (toHead){
			yy += 8;
		}
		power = power*20f + dd*0.9f - yy*0.75f;
		dir.Normalize();
		setAcceleration(dir.x*power,yy,dir.z*power);

		if (playSound)
			Game.PlayRecordableAudioClip(audioClipBallKick, Vector3.zero, 0.25f);
	}

	public void passHigh(float xx,float zz,float power){
		
		dir = new Vector3(xx-transform.position.x,0,zz-transform.position.z);
		dir.Normalize();
		setAcceleration(dir.x*power*18f,25+power*3f,dir.z*power*18f);

		Game.PlayRecordableAudioClip(audioClipBallKick, Vector3.zero, 0.25f);
	}

	public void passHeader(float xx,float zz){

		dir = new Vector3(xx-transform.position.x,0,zz-transform.position.z);
		float power = dir.magnitude;
		dir.Normalize();
		// Force depends only on distance. A target 10 away gives clamp(12.5, 5, 35) = 12.5
		// horizontally and 25 upward.
		float force = Mathf.Clamp(power * 1.05f + 2f,5,35);
		setAcceleration(dir.x*force,24+power*0.1f,dir.z*force);

		Game.PlayRecordableAudioClip(audioClipBallKick, Vector3.zero, 0.25f);
	}


	void FixedUpdate(){
		// Recorded playback owns the transform, so the simulation step does nothing then.
		if (Game.playbackModeActive) return;

		flyTime += Game.deltaTime;
		// Pinned mode moves the height 0.2 per step toward fixedHeight and stops inside a ±0.2
		// band. For example, 1.0 heading toward 0.3 goes 0.8, 0.6, 0.4 and holds; the change is
		// kept in fixedPos.
		if (fixedPos != Vector3.zero){
			rigid.isKinematic = true;
			float diff = 0.2f;
			if (fixedPos.y < fixedHeight-diff) fixedPos.y += diff;
			else if (fixedPos.y > fixedHeight+diff) fixedPos.y -= diff;
			transform.position = fixedPos;
			float moveX = fixedPos.x - pos3dPrev.x;
			float moveZ = fixedPos.z - pos3dPrev.z;
			dir = new Vector3(moveX,0,moveZ);
			dir.Normalize();
			// Spins the ball in proportion to its movement since the previous step, so it appears
			// to roll while kinematic.
			transform.Rotate(moveZ*150f,0,-moveX*150f,Space.Self);
		}else{
			if (rigid.isKinematic) rigid.isKinematic = false;
			// At this point speed is still the previous step's value; it is recomputed further
			// down.
			if (speed > 15){
				rigid.AddTorque(accZ*5f*(speed-3f),0,-accX*5f*(speed-3f),ForceMode.VelocityChange);
			}
			Vector3 p = transform.position;
			if ( p.y < 0f){
				transform.position = new Vector3(transform.position.x,0f,transform.position.z);
			}
		}

		shadow1.position = new Vector3(transform.position.x,0.05f,transform.position.z);
		shadow2.position = new Vector3(transform.position.x,0.05f,transform.position.z);
		shadow1.rotation = shadowRot1;
		shadow2.rotation = shadowRot2;


		Vector3 v = rigid.velocity;
		Vector2 acc = new Vector2(v.x,rigid.velocity.z);
		speed = acc.magnitude;
		if (speed > Ball.HardShot){
			trailTargetColor = new Color(0.9f,0.3f,0.3f);
		}else{
			trailTargetColor = Color.white;
		}


		TrailRenderer tr = GetComponent<TrailRenderer>();
		Color c = Color.Lerp(tr.material.color,trailTargetColor,0.08f);
		if (game.out_ != 0 && game.timer > 0.75f){
			tr.material.color = new Color(c.r,c.g,c.b,0);
		}else{
			// Trail color eases 8% per step toward its target. Opacity is zero at a horizontal
			// speed of 2 or less and full from 22 up.
			tr.material.color = new Color(c.r,c.g,c.b,Mathf.Clamp01(speed*0.05f-0.1f));
		}
		
		doPreviews();
		pos3dPrev = transform.position;
		accPrev = new Vector2(accX,accZ);
	}

	/// <summary>
	/// Checks run in order, so a pole contact never counts as a bounce. A lawn bounce needs more
	/// than 0.1 s of flight and a vertical speed above 5. Above a horizontal speed of 10, it also
	/// cuts horizontal velocity to 60% of the value stored at the end of the previous step.
	/// </summary>
	void OnCollisionEnter(Collision other){
		if (other.gameObject.name.StartsWith("Pole")){
			Game.PlayRecordableAudioClip(audioClipBallPole, Vector3.zero, Mathf.Clamp01(speed*0.1f));
			hitPole = true;
		}else if (flyTime>0.1f && (Mathf.Abs(rigid.velocity.y) > 5 && other.gameObject.name == "LawnPhysic")){
			Game.PlayRecordableAudioClip(audioClipBallBounce, Vector3.zero, Mathf.Clamp01(Mathf.Abs(rigid.velocity.y)*0.1f));
			bounce = true;
			if (speed > 10){
				grasParticle.transform.position = new Vector3(transform.position.x,0,transform.position.z);
				grasParticle.transform.rotation = Quaternion.Euler(300,0,0);
				grasParticle.Play();

				accX = accPrev.x*0.6f;
				accZ = accPrev.y*0.6f;
			}
			
		}else if (other.gameObject.name.StartsWith("NetBack")){
			Game.PlayRecordableAudioClip(audioClipBallNet, Vector3.zero, Mathf.Clamp01(speed*0.05f));
			// The net's parent must carry a Goal component.
			other.gameObject.transform.parent.GetComponent<Goal>().NetHit(this);
		}else if (other.gameObject.name == "Net"){
			Game.PlayRecordableAudioClip(audioClipBallNet, Vector3.zero, Mathf.Clamp01(speed*0.1f));
		}
	}

	void doPreviews(){
		
		preview[0] = new Vector3(x,0,z);
		// Points step along the horizontal velocity in 1/60 increments. The last of the 60 points
		// therefore lies 59/60 of one second's straight travel ahead, ignoring gravity and drag.
		float stepX = accX/PREV_STEPS;
		float stepZ = accZ/PREV_STEPS;
		for (int i=1;i<PREV_STEPS;i++){
			preview[i] = preview[i-1] + new Vector3(stepX,0,stepZ);
		}

	}

	void OnDrawGizmos(){
		

	}
	
	bool playbackTrailWasEnabled;
	bool playbackWasKinematic;
	/// <summary>
	/// Entering playback saves the trail and kinematic state and freezes physics. Leaving restores
	/// the saved values, which are false if playback was never entered.
	/// </summary>
	public void OnPlayback(bool playbackMode)
	{
		if (playbackMode)
		{
			playbackTrailWasEnabled = GetComponent<TrailRenderer>().enabled;
			playbackWasKinematic = GetComponent<Rigidbody>().isKinematic;
			GetComponent<TrailRenderer>().enabled = false;
			GetComponent<Rigidbody>().isKinematic = true;
		}
		else
		{
			GetComponent<TrailRenderer>().enabled = playbackTrailWasEnabled;
			GetComponent<Rigidbody>().isKinematic = playbackWasKinematic;
		}
	}

    public void DisableBallKinematic()
    {
    }
}
