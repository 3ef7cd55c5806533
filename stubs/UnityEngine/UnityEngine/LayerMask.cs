// Stand-in for the Unity engine: LayerMask, a 32-bit set of layers, and the project's fixed layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        /// <summary>
        /// Fixed names for this stub; Unity reads layer names from the project's layer settings
        /// instead.
        /// </summary>
        private static readonly string[] s_LayerNames = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Zombie", "Human", "IgnoreCollisions", "IgnoreCharacters", "ZombieStopper", "Renderer", "Crate", "Gameplay",
            "Prop", "Foreground", "OneWay", "Exterior", "Stairs", "StairsTop", "Middleground", "Background",
            "Sky", "Projectile", "Spit", "BlockHumans", "BlockZombies", "WorldEnemy", "MovingTrap", "BlockExplosion"
        };

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= s_LayerNames.Length)
            {
                return "";
            }
            return s_LayerNames[layer];
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return Array.IndexOf(s_LayerNames, layerName);
        }
    }
}
