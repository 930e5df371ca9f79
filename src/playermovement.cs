/*
 * Slides a player away from the ball after each push, with the step shrinking each frame until it
 * runs out.
 */
using UnityEngine;

public class playermovement : MonoBehaviour {
	
	public GameObject ball;
	public AudioClip kicksound;
	
	private Vector3 dir;
	private Vector3 initialpos;
	private float pushforce;

	void Start () {
		initialpos = transform.position;
	}

	void Update () {
		if(pushforce > 0f)
		{
			transform.Translate(dir*pushforce);
			pushforce = pushforce - 0.01f;
		}
	}
	
	public void push(){
		if(!audio.isPlaying) {
			audio.PlayOneShot(kicksound);
		}
		// A push starts at 0.5 and falls by 0.01 per frame, giving about 50 frames of motion.
		// stoppushing() ends it early.
		pushforce = 0.5f;
		dir = transform.position - ball.transform.position;
		dir.Normalize();
	}
	
	public void stoppushing(){
		pushforce = 0f;
	}
	
	public void Reset(){
		transform.position = initialpos;
	}
}
