using UnityEngine;

public static class PreviewScreenUtil
{
	// The object's renderer bounds, in screen pixels as the main camera shows them.
	public static Rect getObjectBounds(GameObject target) {
		Bounds b = target.renderer.bounds;
		Vector3 min = Camera.main.WorldToScreenPoint(b.min);
		Vector3 max = Camera.main.WorldToScreenPoint(b.max);
		return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
	}
}
