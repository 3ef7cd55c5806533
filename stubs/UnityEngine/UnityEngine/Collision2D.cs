// Stand-in for the Unity engine: Collision2D and ContactPoint2D, the data of a 2D collision message. Whoever does
// the engine's part (the player or a test) builds them and sends the message.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity)
        {
            this.point = point;
            this.normal = normal;
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.relativeVelocity = relativeVelocity;
            separation = 0f;
            normalImpulse = 0f;
            tangentImpulse = 0f;
        }

        public Vector2 point { get; }
        public Vector2 normal { get; }
        public float separation { get; }
        public float normalImpulse { get; }
        public float tangentImpulse { get; }
        public Vector2 relativeVelocity { get; }
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Rigidbody2D otherRigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;
        public bool enabled => collider != null && otherCollider != null && collider.enabled && otherCollider.enabled;
    }

    public class Collision2D
    {
        private readonly ContactPoint2D[] m_Contacts;

        public Collision2D()
        {
            m_Contacts = new ContactPoint2D[0];
        }

        public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity, ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            this.relativeVelocity = relativeVelocity;
            m_Contacts = contacts != null ? (ContactPoint2D[])contacts.Clone() : new ContactPoint2D[0];
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Rigidbody2D otherRigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;
        public Vector2 relativeVelocity { get; }
        public bool enabled => collider != null && otherCollider != null && collider.enabled && otherCollider.enabled;
        public int contactCount => m_Contacts.Length;
        public ContactPoint2D[] contacts => (ContactPoint2D[])m_Contacts.Clone();

        public ContactPoint2D GetContact(int index) => m_Contacts[index];

        public int GetContacts(ContactPoint2D[] contacts)
        {
            int count = System.Math.Min(contacts.Length, m_Contacts.Length);
            System.Array.Copy(m_Contacts, contacts, count);
            return count;
        }
    }
}
