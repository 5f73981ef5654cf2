/// <summary>
/// Util script for the examples scene to show some info on-screen.
/// </summary>
using UnityEngine;

public class ExampleDescription : MonoBehaviour
{
	/// <summary>
	/// Explains drag-snapping and how the cursor ray hits the grid collider; the text is only
	/// displayed.
	/// </summary>
	private string message = "Click and drag a block over the grid and observe how it snaps to the grid's cells. If you try to go off the grid's plane movement will stop because the cursor input can't be handled.\nIf you click-drag on the grid itself you will see the point itself being aligned without any Transform (turn on gizmos to see).\n\nThe mouse input is handled by casting a ray from the cursor through the camera into the grid and seing where it hits the grid's collider. Note that the polar grid's mesh collider has been created through code and fits the grid exactly, no matter what settings you use.";

	/// <summary>
	/// OnGUI can run several times per frame, so the box is redrawn on every call; TextArea's
	/// returned string is not stored, so any typing in the box is discarded.
	/// </summary>
	private void OnGUI()
	{
		GUI.TextArea(new Rect(10,10,400,200), message);
	}
}
