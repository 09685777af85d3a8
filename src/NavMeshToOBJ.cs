/*
 * Copies the baked navigation mesh into a new Mesh on this object's MeshFilter at start, so the
 * walkable area can be seen in the scene.
 */
using UnityEngine;
using UnityEngine.AI;

public class NavMeshToOBJ : MonoBehaviour
{

	// Use this for initialization
	void Start () {


		NavMeshTriangulation triangulatedNavMesh = NavMesh.CalculateTriangulation();

		Mesh mesh = new Mesh();

		mesh.vertices = triangulatedNavMesh.vertices;
		mesh.triangles = triangulatedNavMesh.indices;

		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		mesh.RecalculateTangents();

		GetComponent<MeshFilter>().mesh = mesh;
    }


}
