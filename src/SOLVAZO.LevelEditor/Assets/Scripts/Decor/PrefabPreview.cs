/*
 * Shows a sprite and a text label for a prefab. On awake it instantiates the Preview/Preview
 * resource as a child at PreviewRelativePosition and assigns Image to its sprite. OnGUI then draws
 * Text centred under the object's screen position while that sprite is visible.
 */
using UnityEngine;

/// <summary>
/// Preview of a prefab.
/// </summary>
public class PrefabPreview : BaseComponent
{
    public Sprite Image;
    public string Text;
    public Vector2 PreviewRelativePosition;

    private GameObject preview;
    private SpriteRenderer spriteRenderer;
    private GUIContent text;
    private Rect textPosition;

    protected override void OnAwake()
    {
        var previewPrefab = Resources.Load<GameObject>("Preview/Preview");
        if (previewPrefab != null)
        {
            this.preview = Instantiate(previewPrefab);
            if (this.preview != null)
            {
                this.preview.transform.parent = this.gameObject.transform;
                this.preview.transform.localPosition = new Vector3(PreviewRelativePosition.x, PreviewRelativePosition.y, 0);
                this.preview.transform.localRotation = Quaternion.identity;

                spriteRenderer = this.preview.GetComponentInChildren<SpriteRenderer>();
                spriteRenderer.sprite = this.Image;

                this.text = new GUIContent(this.Text);
            }
            else
            {
                Debug.LogWarning("Cannot instantiate prefab.");
            }
        }
        else
        {
            Debug.LogWarning("Preview Prefab was not found.");
        }
    }

    protected void OnGUI()
    {
        if (CanExecute)
        {
            // The layout rect gives the label's size for this text; its position is replaced just
            // below.
            textPosition = GUILayoutUtility.GetRect(text, "label");
            if (spriteRenderer.isVisible)
            {
                Vector3 screenPosition = Camera.main.WorldToScreenPoint(gameObject.transform.position);
                // Centres the label horizontally on the object.
                textPosition.x = screenPosition.x - textPosition.width * .5f;
                // Screen points count y from the bottom and GUI rects from the top, so y is
                // flipped.
                textPosition.y = Screen.height - screenPosition.y;
                GUI.Label(textPosition, text);
            }
        }
    }
}
