// Stand-in for the Unity engine: UnityEngine.Object with Unity's null semantics, Destroy, Instantiate and Find.
using System;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        private static int nextId;
        internal int instanceId = ++nextId;
        internal static int NewId() => ++nextId;
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !Alive(a), bNull = !Alive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (Alive(obj) && !Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!Alive(go)) return;
            // A child object moves its whole root hierarchy here, while Unity accepts only root
            // objects and logs a warning for a child, leaving it where it is.
            var root = go.transform.root.gameObject;
            Engine.MoveToScene(root, Engine.ddolScene);
        }

        /// <summary>A copy of the object's whole hierarchy under the parent, keeping the original's local pose.</summary>
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, null, null);

        /// <summary>A copy of the object's whole hierarchy at that pose, in the active scene.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => Engine.FindObjects(type).ToArray();
    }

    public class ScriptableObject : Object
    {
    }
}
