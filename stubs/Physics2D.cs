// Stand-in for the Unity engine's 2D physics (UnityEngine): rigidbodies that move under gravity,
// drag and forces, and contact messages. No physics engine is rebuilt: nothing detects a collision,
// the host reports each contact and trigger overlap and ends it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1, drag;
        public RigidbodyType2D bodyType;
        private Vector2 force;

        /// <summary>Mass is 1: an impulse changes the velocity at once, a force at the next step.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
                velocity += force;
            else
                this.force += force;
        }

        internal void Step(float deltaTime)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += (force + new Vector2(0, -9.81f * gravityScale)) * deltaTime;
                velocity *= 1 / (1 + drag * deltaTime);
                transform.position += (Vector3)(velocity * deltaTime);
            }
            force = Vector2.zero;
        }
    }

    public class Collider2D : Component
    {
        private bool isEnabled = true;

        /// <summary>Turning a collider off ends its contacts; the host reports them again.</summary>
        public bool enabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                if (!value)
                    Physics2D.EndAll(this);
            }
        }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body)
                        return body;
                return null;
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    /// <summary>What one side of a contact is told of the other side.</summary>
    public class Collision2D
    {
        public GameObject gameObject;
        public Rigidbody2D rigidbody;
        public ContactPoint2D[] contacts;
        public Transform transform => gameObject.transform;
        public ContactPoint2D GetContact(int index) => contacts[index];
    }

    public static class Physics2D
    {
        private class Contact
        {
            public Collider2D a, b;
            public Vector2 normal;
            public bool trigger, reported, entered;
        }

        private static readonly List<Contact> contacts = new();

        /// <summary>
        /// A contact between two colliders, or a trigger overlap, from the next step on. The normal
        /// is as a sees it, pointing from b toward a; b is told its opposite.
        /// </summary>
        public static void Begin(Collider2D a, Collider2D b, bool trigger, Vector2 normal = default)
        {
            Contact contact = Between(a, b).FirstOrDefault();
            if (contact == null)
                contacts.Add(contact = new Contact { a = a, b = b, trigger = trigger });
            contact.reported = true;
            contact.normal = contact.a == a ? normal : -normal;
        }

        public static void End(Collider2D a, Collider2D b)
        {
            foreach (Contact contact in Between(a, b))
                contact.reported = false;
        }

        private static IEnumerable<Contact> Between(Collider2D a, Collider2D b) =>
            contacts.Where(c => c.a == a && c.b == b || c.a == b && c.b == a);

        internal static void EndAll(Collider2D collider)
        {
            foreach (Contact contact in contacts.Where(c => c.a == collider || c.b == collider))
                contact.reported = false;
        }

        private static bool Usable(Collider2D collider) => collider && collider.enabled && collider.gameObject.activeInHierarchy;

        /// <summary>Moves the bodies, then sends Enter, Stay or Exit for each contact.</summary>
        internal static void Step()
        {
            foreach (Rigidbody2D body in Engine.Live().SelectMany(o => o.components.OfType<Rigidbody2D>()))
                body.Step(Time.deltaTime);

            foreach (Contact contact in contacts.ToList())
            {
                bool on = contact.reported && Usable(contact.a) && Usable(contact.b);
                string phase = on ? contact.entered ? "Stay" : "Enter" : contact.entered ? "Exit" : null;
                contact.entered = on;
                if (!on)
                    contacts.Remove(contact);
                if (phase == null)
                    continue;
                Tell(contact.a, contact.b, contact.normal, contact.trigger, phase);
                Tell(contact.b, contact.a, -contact.normal, contact.trigger, phase);
            }
        }

        /// <summary>The message goes to the collider's object and to its rigidbody's object.</summary>
        private static void Tell(Collider2D self, Collider2D other, Vector2 normal, bool trigger, string phase)
        {
            object argument = trigger ? other : new Collision2D
            {
                gameObject = other.attachedRigidbody ? other.attachedRigidbody.gameObject : other.gameObject,
                rigidbody = other.attachedRigidbody,
                contacts = new[] { new ContactPoint2D { normal = normal } },
            };
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            GameObject body = self.attachedRigidbody ? self.attachedRigidbody.gameObject : self.gameObject;
            foreach (GameObject target in new[] { self.gameObject, body }.Distinct())
                foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList())
                    Engine.Send(behaviour, message, argument);
        }
    }
}
