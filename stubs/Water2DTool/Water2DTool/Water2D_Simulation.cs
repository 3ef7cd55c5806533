// Stand-in for the Water2D Tool asset's water: a body of water that tells what enters or leaves its trigger (the
// EnterWater and ExitWater messages, sent upwards); no waves are simulated.
using System.Collections.Generic;
using UnityEngine;

namespace Water2DTool
{
    public class Water2D_Simulation : MonoBehaviour
    {
        private readonly List<Collider2D> bodiesInWater = new List<Collider2D>();

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (bodiesInWater.Contains(other))
                return;
            bodiesInWater.Add(other);
            other.SendMessageUpwards("EnterWater", this, SendMessageOptions.DontRequireReceiver);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (bodiesInWater.Remove(other))
                other.SendMessageUpwards("ExitWater", SendMessageOptions.DontRequireReceiver);
        }

        public void ExitWater(Collider2D body)
        {
            bodiesInWater.Remove(body);
        }
    }
}
