// Stand-in for the Unity engine, which is not rebuilt here: only the members that the scripts,
// GunManager and the example call. Rotate and Translate hand their maths on to System.Numerics.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        internal Quaternion(System.Numerics.Quaternion q)
        {
            x = q.X;
            y = q.Y;
            z = q.Z;
            w = q.W;
        }

        internal System.Numerics.Quaternion Numerics => new System.Numerics.Quaternion(x, y, z, w);

        // Turns z degrees about z, then x about x, then y about y.
        public static Quaternion Euler(float x, float y, float z)
        {
            const float Radians = System.MathF.PI / 180f;
            return new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(y * Radians, x * Radians, z * Radians));
        }
    }

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Makes an empty object with only the name and pose, unlike Unity, which copies the
            // original's components and children.
            GameObject Clone = new GameObject(original.name + "(Clone)");
            Clone.transform.position = position;
            Clone.transform.rotation = rotation;
            return Clone;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Lists every object ever made, oldest first, each ahead of its components, unlike
            // Unity, which skips inactive objects and promises no order.
            return GameObject.All.SelectMany(o => o.Components.Prepend<Object>(o)).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        // Every object made so far, oldest first.
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            All.Add(this);
        }

        // The newest match, so that a later scene does not find an earlier scene's objects.
        public static GameObject Find(string name)
        {
            return All.LastOrDefault(o => o.name == name);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T NewComponent = new T { gameObject = this };
            Components.Add(NewComponent);
            return NewComponent;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Components.OfType<T>().Concat(transform.Children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.Euler(0, 0, 0);
        internal readonly List<Transform> Children = new List<Transform>();

        public void SetParent(Transform parent)
        {
            // Only adds the child to the parent's list; unlike Unity, nothing records the parent
            // or moves positions with it.
            parent.Children.Add(this);
        }

        // In the transform's own axes: the turn comes after the current rotation.
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation = new Quaternion(rotation.Numerics * Quaternion.Euler(xAngle, yAngle, zAngle).Numerics);
        }

        public void Translate(Vector3 translation)
        {
            System.Numerics.Vector3 Moved = new System.Numerics.Vector3(position.x, position.y, position.z)
                + System.Numerics.Vector3.Transform(new System.Numerics.Vector3(translation.x, translation.y, translation.z), rotation.Numerics);
            position = new Vector3(Moved.X, Moved.Y, Moved.Z);
        }
    }
}
