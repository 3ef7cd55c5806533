// Stand-in for the Unity engine: Collision2D and ContactPoint2D, the data of a 2D collision message. Whoever does
// the engine's part (the player or a test) builds them and sends the message.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public Vector2 point { get; }
        public Vector2 normal { get; }
        public Vector2 relativeVelocity { get; }
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public bool enabled => collider != null && otherCollider != null && collider.enabled && otherCollider.enabled;
    }

    public class Collision2D
    {
        private readonly ContactPoint2D[] m_Contacts;

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;
        public Vector2 relativeVelocity { get; }
        public bool enabled => collider != null && otherCollider != null && collider.enabled && otherCollider.enabled;

        public int GetContacts(ContactPoint2D[] contacts)
        {
            int count = System.Math.Min(contacts.Length, m_Contacts.Length);
            System.Array.Copy(m_Contacts, contacts, count);
            return count;
        }
    }
}
