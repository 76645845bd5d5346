/*
 * Builds, once in Start, a filled disc mesh of the given radius as a fan of 72 triangles around
 * the centre vertex 0; through the modulo, the last triangle wraps back to vertex 1.
 */
using UnityEngine;

public class BuildFilledCircleMesh : MonoBehaviour
{
    public float radius;

    void Start()
    {
        const int segments = 72;
        Vector3[] vertices = new Vector3[segments + 1];
        int[] triangles = new int[segments * 3];
        for (int i = 0; i < segments; i++)
        {
            float angle = i * 2 * Mathf.PI / segments;
            vertices[i + 1] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
            new[] { 0, i + 1, (i + 1) % segments + 1 }.CopyTo(triangles, i * 3);
        }
        GetComponent<MeshFilter>().mesh = new Mesh { vertices = vertices, triangles = triangles };
    }
}
