/*
 * Scales the object evenly so its measured width becomes XMaxSize percent of the screen width.
 * This runs in Awake and in every FixedUpdate unless calulateStartOnly is set. scaleDownOnly
 * leaves narrower objects unchanged.
 */
using UnityEngine;

public class XScaleModifayer : MonoBehaviour {

	public bool scaleDownOnly = false;
	public bool calulateStartOnly = false;
	public float XMaxSize = 10;

	void Awake(){
		Calculate ();
	}

	void FixedUpdate () {
		if(!calulateStartOnly){
			Calculate ();
		}
	}

	public void Calculate(){
		Rect rrect = PreviewScreenUtil.getObjectBounds (this.gameObject);
		float maxx = (Screen.width/100f)*XMaxSize;
		if( rrect.width < maxx && scaleDownOnly){
			return;
		}
		
		float factor = maxx/rrect.width;

		transform.localScale = transform.localScale*factor;
	}

}
