// Stand-in for the Unity engine, not the engine itself: objects, components and the transform
// hierarchy, only as far as the game's scripts use them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool isDestroyed => destroyed;

        // As in the engine, a destroyed object compares equal to null.
        static bool alive(Object o) => !(o is null) && !o.isDestroyed;
        public static bool operator ==(Object a, Object b) => alive(a) ? ReferenceEquals(a, b) : !alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction takes effect at once, marking the object and its children destroyed and
        /// stopping their coroutines, whereas Unity delays the actual destruction until after the
        /// current Update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            // A destroyed component stays in its object's list here, so GetComponent can still
            // return it, comparing equal to null, and the engine keeps calling its Update; Unity
            // removes it.
            o.destroyed = true;
            if (o is GameObject go)
            {
                Engine.objects.Remove(go);
                foreach (Transform child in go.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                go.transform.parent = null;
            }
            Engine.stopInactiveRoutines();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)instantiate(original, null);

        public static GameObject Instantiate(GameObject original, Transform parent) => (GameObject)instantiate(original, parent);

        // Copies the template's object tree with its components and their field values, then points
        // the copies' references to the template's own objects at the copies.
        static Object instantiate(Object original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            copy(original as GameObject ?? ((Component)original).gameObject, parent, map);
            foreach (Object o in map.Values)
            {
                foreach (FieldInfo field in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (field.GetValue(o) is Object value && map.TryGetValue(value, out Object mine))
                    {
                        field.SetValue(o, mine);
                    }
                }
            }
            return map[original];
        }

        static void copy(GameObject template, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(template.name);
            map[template] = go;
            map[template.transform] = go.transform;
            go.active = template.active;
            go.transform.parent = parent;
            // The copy takes the template's world position even when a parent is given, unlike
            // Unity's Instantiate(original, parent), which keeps the template's local position
            // under the new parent.
            go.transform.position = template.transform.position;
            go.transform.rotation = template.transform.rotation;
            go.transform.localScale = template.transform.localScale;
            foreach (Component c in template.components.Skip(1))
            {
                // MemberwiseClone copies private fields too, the started flag among them, so a
                // copy of a behaviour that has already started never gets Start, while Unity
                // starts every new instance.
                Component mine = (Component)c.MemberwiseClone();
                mine.gameObject = go;
                go.components.Add(mine);
                map[c] = mine;
            }
            foreach (Transform child in template.transform.children)
            {
                copy(child.gameObject, go.transform, map);
            }
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal string path => transform.parent == null ? name : transform.parent.gameObject.path + "/" + name;

        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            active = value;
            Engine.log(path + (value ? " shown" : " hidden"));
            Engine.stopInactiveRoutines();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal override bool isDestroyed => destroyed || gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.startRoutine(this, routine);

        public void StopCoroutine(Coroutine routine) => routine.done = true;
    }

    public enum Space { World }

    // Children keep their offset when their parent moves, and turn with it about the vertical axis.
    public class Transform : Component
    {
        Quaternion worldRotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 worldPosition;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => worldPosition;
            set
            {
                Vector3 move = value - worldPosition;
                worldPosition = value;
                foreach (Transform child in children)
                {
                    child.position += move;
                }
            }
        }

        public Quaternion rotation
        {
            get => worldRotation;
            set
            {
                Quaternion turn = Quaternion.Euler(0, value.eulerAngles.y - worldRotation.eulerAngles.y, 0);
                worldRotation = value;
                foreach (Transform child in children)
                {
                    child.position = position + turn * (child.position - position);
                    child.eulerAngles += turn.eulerAngles;
                }
            }
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }

        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            double pitch = -System.Math.Atan2(d.y, System.Math.Sqrt(d.x * d.x + d.z * d.z));
            eulerAngles = new Vector3((float)(pitch * 180 / System.Math.PI), (float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI), 0);
        }

        // Only Space.World is used: the move ignores the rotation.
        public void Translate(Vector3 translation, Space relativeTo) => position += translation;
    }
}
