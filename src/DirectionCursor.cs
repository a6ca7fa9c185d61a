/*
 * Builds a one-triangle mesh at runtime with corners (0,0,0), (0,1,0) and (1,1,0) and matching
 * UVs, assigns it to this object's MeshFilter and tints its material red.
 */
using UnityEngine;

namespace Torrivik.Game {
    public class DirectionCursor : MonoBehaviour {

        // Use this for initialization
        void Start () {
            Mesh mesh = new Mesh();
            mesh.Clear();
            mesh.vertices = new Vector3[] {
                new Vector3 (0, 0, 0), new Vector3 (0, 1, 0), new Vector3 (1, 1, 0),        // 三角形1
            };
            mesh.uv = new Vector2[] {
                new Vector2 (0, 0), new Vector2 (0, 1), new Vector2 (1, 1)
            };
            mesh.triangles = new int[] {
                0, 1, 2
            };
            // Normals and bounds are recomputed after the vertices and triangles are set, so
            // lighting and culling use the new shape.
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            GetComponent<MeshFilter>().sharedMesh = mesh;
            GetComponent<MeshFilter>().sharedMesh.name = "myMesh";
            
            renderer.material.color = Color.red;
        }

    }
}
