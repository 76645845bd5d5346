/*
 * Builds a flat ring-arc mesh for its MeshFilter from innerRadius, circleWidth and endAngle. It
 * rebuilds in Update only when one of the three has changed, so coroutines can animate the fields
 * and the mesh follows in the next Update.
 */
using UnityEngine;

public class BuildCircleMesh : MonoBehaviour
{
    public float innerRadius;
    public float circleWidth;
    // Degrees of the arc; the rest is the gap.
    public float endAngle;

    /// <summary>
    /// Starts at -1 for each value, so the first Update builds the mesh unless all three fields are
    /// -1.
    /// </summary>
    private Vector3 builtValues = new Vector3(-1, -1, -1);

    void Update()
    {
        Vector3 values = new Vector3(innerRadius, circleWidth, endAngle);
        if (values != builtValues)
        {
            builtValues = values;
            Build();
        }
    }

    // The arc leaves its gap from 90 to 90 + (360 - endAngle) degrees, where GameController.CheckCollision looks.
    void Build()
    {
        // One segment per 5 degrees, at least one: endAngle 330 gives 66 segments, 134 vertices
        // and 396 triangle indices.
        int segments = System.Math.Max(1, (int)(endAngle / 5));
        Vector3[] vertices = new Vector3[(segments + 1) * 2];
        int[] triangles = new int[segments * 6];
        for (int i = 0; i <= segments; i++)
        {
            // For endAngle 330 the arc runs from 120 degrees to 450, that is 90, leaving the gap
            // between 90 and 120.
            float angle = (90 + 360 - endAngle + endAngle * i / segments) * Mathf.PI / 180;
            Vector3 direction = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));
            vertices[i * 2] = direction * innerRadius;
            vertices[i * 2 + 1] = direction * (innerRadius + circleWidth);
            if (i < segments)
            {
                int v = i * 2;
                new[] { v, v + 1, v + 2, v + 1, v + 3, v + 2 }.CopyTo(triangles, i * 6);
            }
        }
        GetComponent<MeshFilter>().mesh = new Mesh { vertices = vertices, triangles = triangles };
    }
}
