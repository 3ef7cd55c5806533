/*
 * Shows one configured panel and hides the others, starting with the default one.
 */
using UnityEngine;

public class PanelSelector : BaseComponent
{
    [SerializeField]
    private GameObject[] panels;

    [SerializeField]
    private GameObject defaultPanel;

    private void Start()
    {
        SelectPanel(defaultPanel);
    }

    public void SelectPanel(GameObject panel)
    {
        for (var i = 0; i < panels.Length; i++)
        {
            var p = panels[i];
            // A null or unlisted panel hides all of them.
            p.SetActive(panel == p);
        }
    }
}
