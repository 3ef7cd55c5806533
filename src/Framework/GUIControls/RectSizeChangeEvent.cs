/*
 * Re-raises Unity's RectTransform dimension-change callback as the serialized onRectSizeChange
 * event, in edit mode too.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))][ExecuteInEditMode]
public class RectSizeChangeEvent : MonoBehaviour {

    [SerializeField]
    private UnityEvent onRectSizeChange;

    public void OnRectTransformDimensionsChange() {
        onRectSizeChange.Invoke();
    }

}
