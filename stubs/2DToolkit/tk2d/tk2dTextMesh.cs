// Stand-in for 2D Toolkit: tk2dTextMesh, a text label (state only; nothing is drawn).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] private string _text = "";

    public string text
    {
        get { return _text; }
        set { _text = value ?? ""; }
    }
}
