/*
 * Editor helper whose inspector buttons call ConvertAll, ConvertLevels, ConvertChapters and
 * UpdateLevelsMetada by name. ConvertAll runs the level conversion before the chapter conversion.
 */
using UnityEngine;

public class ConvertLevel : MonoBehaviour
{
    [InspectorButton("ConvertAll")]
    [SerializeField] private bool convertAll;

    [InspectorButton("ConvertLevels")]
    [SerializeField] private bool convertLevels;

    [InspectorButton("ConvertChapters")]
    [SerializeField] private bool convertChapters;

    [InspectorButton("UpdateLevelsMetada")]
    [SerializeField] private bool updateMetadata;

    public void ConvertAll()
    {
        ConvertLevels();
        ConvertChapters();
    }

    public void ConvertLevels()
    {
        
    }

    public void ConvertChapters()
    {
        
    }

    private void UpdateLevelsMetada()
    {
        
    }
}
