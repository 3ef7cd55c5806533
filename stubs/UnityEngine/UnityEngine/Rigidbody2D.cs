// Stand-in for the Unity engine: Rigidbody2D and its enums. It keeps its state; forces change the velocity, moves set
// the transform (MovePosition in the physics step after FixedUpdate); nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public sealed class Rigidbody2D : Component
    {
        private static readonly List<(Rigidbody2D, Vector2)> s_Moves = new List<(Rigidbody2D, Vector2)>();
        private Vector2 m_Velocity;
        private float m_AngularVelocity;
        private float m_Mass = 1f;
        private bool m_Sleeping;

        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(0.0001f, value); }
        }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set
            {
                constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation;
            }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set
            {
                m_Velocity = value;
                if (value != Vector2.zero)
                {
                    m_Sleeping = false;
                }
            }
        }

        public float angularVelocity
        {
            get { return m_AngularVelocity; }
            set
            {
                m_AngularVelocity = value;
                if (value != 0f)
                {
                    m_Sleeping = false;
                }
            }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set
            {
                Vector3 p = transform.position;
                transform.position = new Vector3(value.x, value.y, p.z);
            }
        }

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            Vector2 delta = force / m_Mass;
            if (mode == ForceMode2D.Force)
            {
                delta *= Time.fixedDeltaTime;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
            {
                delta.x = 0f;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
            {
                delta.y = 0f;
            }
            velocity = m_Velocity + delta;
        }

        public void AddTorque(float torque) => AddTorque(torque, ForceMode2D.Force);

        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic || freezeRotation)
            {
                return;
            }
            // Torque is divided by mass here, whereas Unity divides by the body's rotational
            // inertia, so the angular speeds differ from Unity's.
            float delta = torque / m_Mass * Mathf.Rad2Deg;
            if (mode == ForceMode2D.Force)
            {
                delta *= Time.fixedDeltaTime;
            }
            angularVelocity = m_AngularVelocity + delta;
        }

        public void MovePosition(Vector2 position)
        {
            s_Moves.Add((this, position));
        }

        internal static void ApplyMoves()
        {
            foreach ((Rigidbody2D body, Vector2 position) in s_Moves)
            {
                if (body != null)
                {
                    body.position = position;
                }
            }
            s_Moves.Clear();
        }

        /// <summary>
        /// No code here ever sets m_Sleeping to true, so this always gives false, while Unity lets
        /// resting bodies fall asleep.
        /// </summary>
        public bool IsSleeping() => m_Sleeping;
        public void WakeUp() => m_Sleeping = false;
    }
}
