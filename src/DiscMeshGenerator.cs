/// <summary>
/// Procedural disc mesh generation for the polar grid. Also handles assigning the collider mesh.
/// </summary>
using UnityEngine;

[RequireComponent(typeof(MeshCollider))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(GFPolarGrid))]
public class DiscMeshGenerator : MonoBehaviour
{
	private GFPolarGrid grid;

	/// <summary>
	/// Builds a triangle-fan disc once at startup from the polar grid's settings, and gives the
	/// same mesh to both the filter and the collider.
	/// </summary>
	private void Awake()
	{
		grid = GetComponent<GFPolarGrid>();
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		MeshCollider meshCollider = GetComponent<MeshCollider>();

		Mesh mesh = new Mesh();
		mesh.Clear();
		
		// Vertex layout: index 0 is the centre, 1..vertexCount lie on the rim, and the last index
		// repeats vertex 1 to close the fan. For example, 4 sectors with smoothness 3 give 12 rim
		// vertices and 14 in total.
		int vertexCount = grid.sectors*grid.smoothness;
		Vector3[] vertices = new Vector3[vertexCount+2];
		vertices[0] = Vector3.zero;
		for(int i=1; i <= vertexCount; i++)
		{
			vertices[i] = AssignVertex(i);
		}
		vertices[vertexCount+1] = vertices[1];
		mesh.vertices = vertices;

		int[] triangles = new int[vertexCount * 3];
		int t = 0;
		for (int o = 1; o <= vertexCount; o++)
		{
			triangles[t] = 0;
			// Each triangle joins the centre with rim vertices o and o+1; the last triangle uses
			// the duplicate closing vertex.
			triangles[t+1] = o+1;
			triangles[t+2] = o;
			t += 3;
		}
		mesh.triangles = triangles;

		Vector2[] uv = new Vector2[vertices.Length];
		for (int u = 0; u < uv.Length; u++)
		{
			// The two coordinates that lie in the grid's plane.
			if(grid.gridPlane == GridFramework.GridPlane.XZ)
			{
				uv[u] = new Vector2(vertices[u].x,vertices[u].z);
			}
			else if(grid.gridPlane == GridFramework.GridPlane.YZ)
			{
				uv[u] = new Vector2(vertices[u].y,vertices[u].z);
			}
			else
			{
				uv[u] = new Vector2(vertices[u].x,vertices[u].y);     
			}
		}
		mesh.uv = uv;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.Optimize();
		
		meshFilter.sharedMesh = mesh;
		meshCollider.sharedMesh = mesh;
	}
	
	/// <summary>
	/// Builds point i in grid coordinates, with size/radius in one slot and i/smoothness in another
	/// (the slots depend on the plane), then maps it to world space.
	/// </summary>
	private Vector3 AssignVertex(int i)
	{
		Vector3 aPosition = new Vector3();
		if(grid.gridPlane == GridFramework.GridPlane.XY)
		{
			aPosition = new Vector3(grid.size.x/grid.radius, ((float)i / (float)grid.smoothness), 0);
		}
		else if(grid.gridPlane == GridFramework.GridPlane.XZ)
		{
			aPosition = new Vector3(grid.size.x/grid.radius, 0, ((float)i / (float)grid.smoothness));	
		}
		else
		{
			aPosition = new Vector3(0, (float)i / (float)grid.smoothness, grid.size.z/grid.radius);
		}
		// Converting back to local space keeps the mesh matching the grid under this object's
		// transform.
		return transform.InverseTransformPoint(grid.GridToWorld(aPosition));
	}
}
