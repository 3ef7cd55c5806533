/*
 * Component with empty Start and Update, so it adds no runtime behaviour.
 */
using UnityEngine;

public class MutationHighlight : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
