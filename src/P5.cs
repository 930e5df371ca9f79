/*
 * Passes a restart request to GuiP5 as a ResetGame message.
 */
using UnityEngine;

public class P5 : MonoBehaviour {

	public GameObject GuiP5;
	
	void Start () {
	}

	void Update () {
	}
	
	public void Restart(){
		GuiP5.SendMessage ("ResetGame");
	}
	
}
