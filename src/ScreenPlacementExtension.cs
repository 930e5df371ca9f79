/*
 * Extension methods that move a GameObject or Transform to one of nine screen anchors. Each can
 * take a pixel offset and a camera; the camera defaults to Camera.main. Every overload passes to
 * DoScreenPlacement. It builds a screen point from Screen.width and Screen.height and converts it
 * with ScreenToWorldPoint at the target's current depth.
 */
using UnityEngine;

public static class ScreenPlacementExtension
{	
	public static void ScreenPlacement(this GameObject target, ScreenPosition position) {
		DoScreenPlacement (target.transform, position, Vector2.zero, Camera.main);
	}
	
	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Camera renderingCamera) {
		DoScreenPlacement (target.transform, position, Vector2.zero, renderingCamera);
	}
	
	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge) {
		DoScreenPlacement (target.transform, position, pixelsFromEdge, Camera.main);
	}
	
	public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		DoScreenPlacement (target.transform, position, pixelsFromEdge, renderingCamera);
	}
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position) {
		DoScreenPlacement (target.transform, position, Vector2.zero, Camera.main);
	}
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Camera renderingCamera) {
		DoScreenPlacement (target.transform, position, Vector2.zero, renderingCamera);
	}
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge) {
		DoScreenPlacement (target.transform, position, pixelsFromEdge, Camera.main);
	}
	
	public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		DoScreenPlacement (target.transform, position, pixelsFromEdge, renderingCamera);
	}
	
	private static void DoScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		
		// If the position value matches none of the cases, result stays zero and the target moves
		// to the world origin.
		Vector3 result = Vector3.zero;
		// ScreenToWorldPoint reads z as the distance in front of the camera. With the camera at z
		// -10 and the target at z 0, z is 10, so the point lands on the target's plane.
		float z = -renderingCamera.transform.position.z + target.position.z;
		
		// x counts inward from the left or right edge, or to the right of the centre in the middle
		// column. y counts down from the top in the upper and middle rows, and up from the bottom
		// in the lower row. For UpperRight with (20,30) on an 800x600 screen, the screen point is
		// (780,570).
		switch(position) {
			//upperLeft            
		case ScreenPosition.UpperLeft:
			result = renderingCamera.ScreenToWorldPoint (new Vector3 (pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, z));
			break;
			//upperMiddle
		case ScreenPosition.UpperMiddle:
			// Screen.width / 2 is integer division, so a screen 801 pixels wide gives a centre at
			// 400.
			result = renderingCamera.ScreenToWorldPoint (new Vector3 (Screen.width / 2 + pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, z));
			break;
			//UpperRight  
		case ScreenPosition.UpperRight:
			result = renderingCamera.ScreenToWorldPoint (new Vector3 (Screen.width - pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, z));
			break;
			//Left
		case ScreenPosition.Left:
			result = renderingCamera.ScreenToWorldPoint (new Vector3 (pixelsFromEdge.x, Screen.height / 2 - pixelsFromEdge.y, z));
			break;
			//Middle
		case ScreenPosition.Middle:
			result = renderingCamera.ScreenToWorldPoint (new Vector3 (Screen.width / 2 + pixelsFromEdge.x, Screen.height / 2 - pixelsFromEdge.y, z));
			break;
			//Right
		case ScreenPosition.Right:
			result = renderingCamera.ScreenToWorldPoint (new Vector3 (Screen.width - pixelsFromEdge.x, Screen.height / 2 - pixelsFromEdge.y, z));
			break;
			//LowerLeft
		case ScreenPosition.LowerLeft:
			result = renderingCamera.ScreenToWorldPoint (new Vector3 (pixelsFromEdge.x, pixelsFromEdge.y, z));
			break;
			//LowerMiddle
		case ScreenPosition.LowerMiddle:
			result = renderingCamera.ScreenToWorldPoint (new Vector3 (Screen.width / 2 + pixelsFromEdge.x , pixelsFromEdge.y, z));
			break;
			//LowerRight
		case ScreenPosition.LowerRight:
			result = renderingCamera.ScreenToWorldPoint (new Vector3 (Screen.width - pixelsFromEdge.x, pixelsFromEdge.y, z));
			break;
		}
		
		target.transform.position = result;
	}
}
