/*
 * Generates a flat ring mesh from segments, radius and thickness and assigns it to the object's
 * MeshFilter, with the given material on its MeshRenderer. Start needs both components present and
 * sizes the vertex, UV and index arrays from segments once. UpdateRing then rebuilds the geometry
 * in place every frame, so changes to radius or thickness at runtime reshape the ring.
 */
using UnityEngine;

public class ProceduralRing : MonoBehaviour
{
    public int segments = 10;
    public float radius = 1;
    public float thickness = 0.1f;
    public Material material;
    
    private Mesh mesh;
    private Vector3[] verts;
    private Vector2[] uvs;
    private int[] tris;
    private MeshFilter meshfilter;
    private MeshRenderer meshrenderer;

    void Start()
    {
        meshfilter = GetComponent<MeshFilter>();
        meshrenderer = GetComponent<MeshRenderer>();
        meshrenderer.material = material;
        int totalSegments = segments * 2;
        mesh = new Mesh();
        // Each segment writes four vertices (inner and outer at its start and end) and six
        // triangle indices. With segments = 10, that uses 40 of the 42 vertex slots allocated and
        // all 60 indices.
        verts = new Vector3[totalSegments * 2 + 2];
        uvs = new Vector2[totalSegments * 2 + 2];
        tris = new int[totalSegments * 3];
        UpdateRing();
    }

    void Update()
    {
        UpdateRing();
    }

    void UpdateRing()
    {
        float innerRadius = radius - (thickness / 2);
        float outerRadius = radius + (thickness / 2);
        int count = 0;
        for (int i = 0; i < segments; i++)
        {
            int index0 = i * 4;
            int index1 = i * 4 + 1;
            int index2 = i * 4 + 2;
            int index3 = i * 4 + 3;

            verts[index0] = CalcPoint(innerRadius, i, segments);
            verts[index1] = CalcPoint(outerRadius, i, segments);
            // The last segment reuses the first segment's start vertices so the ring closes
            // without a gap.
            if (i + 1 >= segments)
            {
                verts[index2] = verts[0];
                verts[index3] = verts[1];
            }
            else
            {
                verts[index2] = CalcPoint(innerRadius, i + 1, segments);
                verts[index3] = CalcPoint(outerRadius, i + 1, segments);
            }

            // Two triangles per quad: inner-start, outer-end, outer-start, and then inner-start,
            // inner-end, outer-end.
            tris[count++] = index0;
            tris[count++] = index3;
            tris[count++] = index1;
            tris[count++] = index0;
            tris[count++] = index2;
            tris[count++] = index3;

            uvs[index0] = new Vector2(0, 0);
            uvs[index1] = new Vector2(0, 1);
            uvs[index2] = new Vector2(1, 0);
            uvs[index3] = new Vector2(1, 1);
        }
        mesh.vertices = verts;
        mesh.triangles = tris;
        mesh.uv = uvs;
        mesh.RecalculateNormals();
        meshfilter.mesh = mesh;
    }
    /// <summary>
    /// Rotates a point at height radius around the negative Z axis by 360/segments degrees per
    /// step, offset by one step; with 10 segments, index 1 lands at 0°, straight up.
    /// </summary>
    Vector3 CalcPoint(float radius, int index, int segments)
    {
        return Quaternion.AngleAxis((360f / segments) * (index - 1), Vector3.back) * new Vector3(0, radius, 0);
    }
}
