/// <summary>
/// An example of how you can debug points and align them to the grid.
/// </summary>
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(GFGrid))]
public class PointDebug : MonoBehaviour
{
	public Vector3 scale = new Vector3(1, 2, 1);
	
	private bool debugPoints;				// whether this object is being dragged
	private Vector3 point;					// the cursor's world-position
	private Collider col;					// this object's collider
	private GFGrid grid;					// this object's grid script

	private void Awake()
	{
		col = GetComponent<Collider>();
		grid = GetComponent<GFGrid>();
	}
	
	private void OnMouseDown()
	{
		debugPoints = true;
	}
	
	private void OnMouseUp()
	{
		debugPoints = false;
	}
	
	private void Update()
	{
		if(!debugPoints)
			return;
		
		RaycastHit aHit;
		// Tests only this object's collider. On a miss, aHit stays default and its collider is
		// null.
		col.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out aHit, Mathf.Infinity);
		
		// A miss falls back to the object's own position.
		point = aHit.collider != null ? aHit.point : transform.position;
	}
	
	private void OnDrawGizmos()
	{
		if(!debugPoints)
			return;
		
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(point, 0.3f);
		
		Gizmos.color = Color.red;
		// Red marks the point aligned to the grid, treating scale as the object's size. Green
		// marks the raw hit.
		Gizmos.DrawSphere(grid.AlignVector3(point, scale), 0.3f);
	}
}
