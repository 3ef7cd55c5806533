/*
 * Enter and exit callbacks, each given the other Collider2D involved.
 */
using UnityEngine;

public interface ITrigger2D
{
    void OnTriggerEnter2D(Collider2D other);

    void OnTriggerExit2D(Collider2D other);
}
