/*
 * Exposes a LoadDemoScreen signal receiver for level objects placed in the editor.
 */
using UnityEngine;

[SerializeInEditor("End Demo Loader")]
public class EndDemoLoader : BaseComponent
{
    [SignalReceiver]
    public void LoadDemoScreen()
    {
    }
}
