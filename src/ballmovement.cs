/*
 * Moves a 2D ball. Each frame it spins the ball in proportion to its speed and, if the ball
 * lingers slowly away from its start position, pushes it back toward that start. Hitting a player
 * drives the ball away from that player and tells the player to push. Hitting a goal reports the
 * scoring side to the GUI and hides the ball until Reset() restores it.
 */
using UnityEngine;

public class ballmovement : MonoBehaviour {

	public GameObject Player1;
	public GameObject Player2;
	public AudioClip  ballhitsound;
	public GameObject mainGUI;
	
	private float speed;
	private Vector3 dir;
	private Vector3 initialpos;
	private float timestopped;
	private float ballvelocitymagnitude;
	private float rotatespeed = 290f;

	void Start () {
		initialpos = transform.position;
	}

	void Update () {
		ballvelocitymagnitude = rigidbody2D.velocity.magnitude;
		
		// timestopped counts frames, not seconds. A ball resting exactly at its start position
		// never adds to the count.
		if(ballvelocitymagnitude < 10 && transform.position != initialpos)
		{
			timestopped++;
		}
		else
		{
			transform.Rotate(0,0,rotatespeed*(ballvelocitymagnitude/1000)*Time.deltaTime);
			// The sign of the spin gives its direction. Spin fades by 10 per frame back toward a
			// magnitude of 290 but never drops below it.
			if(rotatespeed > 0)
			{
				if(rotatespeed > 290)
					rotatespeed -= 10f;
			}
			else
			{
				if(rotatespeed < -290)
					rotatespeed += 10f;
			}
		}
		if(timestopped > 50)
		{
			timestopped = 0;
			dir = initialpos - transform.position;
			dir.Normalize();
			rigidbody2D.AddForce(dir*1000);
		}
	}
	
	void  OnCollisionEnter2D  (  Collision2D  col  ){
		if(!audio.isPlaying) {
			audio.PlayOneShot(ballhitsound);
		}
		
		if(col.gameObject.name == "Player1" || col.gameObject.name == "Player2")
		{
			// A slow ball gets a large force (50000) and a fast one a small force (500). At 1500
			// or more, no force is added at all.
			if(rigidbody2D.velocity.magnitude < 500) {
				speed = 50000;
			} else {
				speed = 500;
			}
			col.gameObject.SendMessage("push");
			if(rigidbody2D.velocity.magnitude < 1500)
			{
				dir = transform.position - col.gameObject.transform.position;
				dir.Normalize();
				rigidbody2D.AddForce(dir*speed);
				if(rotatespeed > 0)
					rotatespeed += 100f;
				else
					rotatespeed -= 100f;
			}
		}
		else if(col.gameObject.name == "GOALP1")
		{
			mainGUI.SendMessage("Score",1);
			gameObject.SetActive(false);
		}
		else if(col.gameObject.name == "GOALP2")
		{
			mainGUI.SendMessage("Score",2);
			gameObject.SetActive(false);
		}
		else
		{
			// Any other contact, such as a wall, reverses the spin direction.
			rotatespeed = rotatespeed*-1;
		}
	}
	
	public void Reset(){
		transform.position = initialpos;
		rotatespeed = 290f;
		rigidbody2D.velocity = Vector2.zero;
	}
}
