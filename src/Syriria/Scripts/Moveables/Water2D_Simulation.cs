using System.Collections.Generic;
using UnityEngine;

namespace Water2DTool
{
    /// <summary>
    /// A body of water: moveables whose collider enters its trigger are told they are in water until they leave it.
    /// </summary>
    public class Water2D_Simulation : MonoBehaviour
    {
        private readonly List<Collider2D> bodiesInWater = new List<Collider2D>();

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (bodiesInWater.Contains(other))
                return;

            var moveable = other.GetComponentInParent<Moveable>();
            if (moveable == null)
                return;

            bodiesInWater.Add(other);
            moveable.EnterWater(this);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (!bodiesInWater.Contains(other))
                return;

            var moveable = other.GetComponentInParent<Moveable>();
            if (moveable != null)
                moveable.ExitWater();
            else
                ExitWater(other);
        }

        public void ExitWater(Collider2D body)
        {
            bodiesInWater.Remove(body);
        }
    }
}
