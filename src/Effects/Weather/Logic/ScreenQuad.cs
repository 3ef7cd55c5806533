/*
 * Keeps a four-vertex quad covering the target camera's view, in the camera's local space. The
 * mesh is built on the first Update that has a camera, and its corners are recomputed only when
 * the camera's orthographic size changes. Despawning clears the camera, transform and stored size,
 * so the next use builds a new mesh and recomputes the corners.
 */
using UnityEngine;

public class ScreenQuad : BaseComponent
{
    public Camera TargetCamera;
    [SerializeField]
    private MeshFilter meshFilter;
    private Mesh mesh;
    private Transform cameraTransform;

    private readonly Vector3[] vertices = new Vector3[4];

    /// <summary>
    /// Starts at -1 so the first comparison differs from any positive size and forces UpdateMesh.
    /// </summary>
    private float previousSize = -1f;

    private static readonly Vector2[] uv = new Vector2[] { Vector2.zero, Vector2.right, Vector2.up, Vector2.one };

    /// <summary>
    /// These viewport corners run from -0.1 to 1.1, giving a 10% margin past each edge of the view.
    /// Their order matches uv and triangles.
    /// </summary>
    private static readonly Vector3[] corners = new Vector3[] { new Vector3(-0.1f, -0.1f, 0f), new Vector3(1.1f, -0.1f, 0f), new Vector3(-0.1f, 1.1f, 0f), new Vector3(1.1f, 1.1f, 0f) };

    private static readonly int[] triangles = new int[] { 0, 2, 1, 2, 3, 1 };

    public void Update()
    {
        if (TargetCamera == null)
        {
            return;
        }

        if (cameraTransform == null && TargetCamera != null)
        {
            cameraTransform = TargetCamera.transform;

            // create mesh
            mesh = new Mesh()
            {
                vertices = vertices,
                triangles = triangles,
                uv = uv
            };

            meshFilter.mesh = mesh;

            mesh.RecalculateNormals();
        }

        if (!MathHelper.AlmostEquals(previousSize, TargetCamera.orthographicSize, 0.0001f))
        {
            UpdateMesh();
        }

        previousSize = TargetCamera.orthographicSize;
    }

    void UpdateMesh()
    {
        vertices[0] = cameraTransform.InverseTransformPoint(TargetCamera.ViewportToWorldPoint(corners[0]));
        vertices[1] = cameraTransform.InverseTransformPoint(TargetCamera.ViewportToWorldPoint(corners[1]));
        vertices[2] = cameraTransform.InverseTransformPoint(TargetCamera.ViewportToWorldPoint(corners[2]));
        vertices[3] = cameraTransform.InverseTransformPoint(TargetCamera.ViewportToWorldPoint(corners[3]));
        mesh.vertices = vertices;
        meshFilter.mesh = mesh;
    }

    void OnDespawned()
    {
        this.cameraTransform = null;
        this.TargetCamera = null;
        this.previousSize = -1f;
        this.Spawned = false;
    }
}
