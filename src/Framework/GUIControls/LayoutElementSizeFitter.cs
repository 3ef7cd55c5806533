/*
 * Whenever OnSizeChange is called, sets a LayoutElement's preferred width and/or height to the sum
 * of its direct children's rect sizes, on the axes selected in the fit mask.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(LayoutElement))][ExecuteInEditMode]
public class LayoutElementSizeFitter : MonoBehaviour {

    [System.Flags]
    private enum FitMode {
        Horizontal = 1 << 0,
        Vertical = 1 << 1,
    }

    [SerializeField] [BitMask(typeof(FitMode))]
    private FitMode fit;
    private LayoutElement layout;
    private ContentSizeFitter fitter;

    protected void Awake() {
        layout = GetComponent<LayoutElement>();
    }

    public void OnSizeChange() {
        StartCoroutine(Resize());
    }

    /// <summary>
    /// Yields Wait.ForEndOfFrame before reading sizes, then resets each selected axis to zero and
    /// adds every child. For example, Horizontal only with children 100 and 50 wide gives
    /// preferredWidth 150 and leaves height untouched.
    /// </summary>
    private IEnumerator Resize() {
        yield return Wait.ForEndOfFrame;
        if (BitMask.HasAny((int)fit, (int)FitMode.Horizontal)) {
            layout.preferredWidth = 0f;
        }
        if (BitMask.HasAny((int)fit, (int)FitMode.Vertical)) {
            layout.preferredHeight = 0f;
        }
        foreach (RectTransform child in transform) {
            if (BitMask.HasAny((int)fit, (int)FitMode.Horizontal)) {
                layout.preferredWidth += child.rect.width;
            }
            if (BitMask.HasAny((int)fit, (int)FitMode.Vertical)) {
                layout.preferredHeight += child.rect.height;
            }
        }
    }
}
