/*
 * Snaps the position to a grid of 1/pixelPerUnit every frame, in edit mode too; Floor rounds down,
 * so x = -1.237 at 100 becomes -1.24.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SnapToPixel : MonoBehaviour
{
    public int pixelPerUnit = 100;

    private Transform tr;
    void Start()
    {
        tr = transform;
    }

    void Update()
    {
        tr.position = new Vector3(Mathf.Floor(tr.position.x * pixelPerUnit) / pixelPerUnit,
            Mathf.Floor(tr.position.y * pixelPerUnit) / pixelPerUnit,
            Mathf.Floor(tr.position.z * pixelPerUnit) / pixelPerUnit);
    }
}
