// Stand-in for the Unity engine (UnityEngine, Unity 4 shape), plain: it lets the game's code run,
// it does not render. Objects, the scene's GameObjects with their components, transforms and
// MonoBehaviour with its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName = "";

		public string name { get { return objName; } set { objName = value ?? ""; } }

		// As Unity's: a destroyed object compares equal to null and converts to false.
		static bool Gone(Object o) { return (object)o == null || o.destroyed; }

		public static implicit operator bool(Object o) { return !Gone(o); }

		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null || (object)b == null) return Gone(a) && Gone(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Destroys at once (Unity waits for the end of the frame). A GameObject takes its children
		// and components with it.
		public static void Destroy(Object obj)
		{
			if (Gone(obj)) return;
			GameObject go = obj as GameObject;
			if (go != null) { go.DestroyTree(); return; }
			Component c = obj as Component;
			if (c != null && !(c is Transform)) c.gameObject.components.Remove(c);
			obj.destroyed = true;
		}

		// A copy of a GameObject (named "<name>(Clone)", in the scene) or of a component's
		// GameObject (returning the copied component).
		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			if (go != null) {
				GameObject copy = go.CloneTree(null);
				copy.name = go.name + "(Clone)";
				return copy;
			}
			Component c = original as Component;
			if (c != null) {
				GameObject copy = c.gameObject.CloneTree(null);
				copy.name = c.gameObject.name + "(Clone)";
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			throw new ArgumentException("The Object you want to instantiate is null or cannot be copied.");
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
			t.position = position;
			t.rotation = rotation;
			return o;
		}
	}

	public sealed class GameObject : Object
	{
		// The live scene, in creation order; asset templates (Resources.Load) are not in it.
		internal static readonly List<GameObject> scene = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		bool activeSelf = true;
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			Attach(new Transform());
			if (inScene) scene.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.activeSelf) return false;
				return true;
			}
		}

		// Unity 4: the getter answers whether the object is active in the scene.
		public bool active { get { return activeInHierarchy; } set { activeSelf = value; } }

		public void SetActive(bool value) { activeSelf = value; }

		public void SetActiveRecursively(bool state)
		{
			activeSelf = state;
			foreach (Transform c in transform.children) c.gameObject.SetActiveRecursively(state);
		}

		// Active objects of the scene only, as Unity's.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in scene)
				if (go.name == name && !go.destroyed && go.activeInHierarchy) return go;
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T) return (T)c;
			return null;
		}

		// By the component's class name, e.g. GetComponent("ParticleScript2").
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type) return c;
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			return c;
		}

		// This object and its descendants, depth first; inactive objects are skipped, as Unity's.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		void Collect<T>(List<T> list) where T : Component
		{
			if (!activeSelf) return;
			foreach (Component c in components)
				if (c is T) list.Add((T)c);
			foreach (Transform t in transform.children) t.gameObject.Collect(list);
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		internal void DestroyTree()
		{
			foreach (Transform t in transform.children.ToArray()) t.gameObject.DestroyTree();
			if (transform.parent != null) transform.parent.children.Remove(transform);
			foreach (Component c in components) c.destroyed = true;
			destroyed = true;
			scene.Remove(this);
		}

		// Copies this object, its components and its children; the copy joins the scene.
		internal GameObject CloneTree(Transform parent)
		{
			GameObject g = new GameObject(name, true);
			g.layer = layer;
			g.activeSelf = activeSelf;
			Transform t = g.transform, src = transform;
			t.localPosition = src.localPosition;
			t.localRotation = src.localRotation;
			t.localScale = src.localScale;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			for (int i = 1; i < components.Count; i++) g.Attach(components[i].Clone());
			foreach (Transform c in src.children) c.gameObject.CloneTree(t);
			return g;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public Camera camera { get { return owner.GetComponent<Camera>(); } }
		public Animation animation { get { return owner.GetComponent<Animation>(); } }

		// A copy for Instantiate; components holding arrays or objects of their own override it.
		internal virtual Component Clone()
		{
			Component c = (Component)MemberwiseClone();
			c.owner = null;
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		// Setting it keeps the world position and rotation, as Unity 4's.
		public Transform parent
		{
			get { return parentT; }
			set
			{
				for (Transform p = value; p != null; p = p.parentT)
					if (p == this) throw new InvalidOperationException("A transform cannot be its own ancestor.");
				Vector3 pos = position;
				Quaternion rot = rotation;
				if (parentT != null) parentT.children.Remove(this);
				parentT = value;
				if (value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
			}
		}

		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set
			{
				Quaternion q = value.Normalised();
				localRotation = parentT == null ? q : (Quaternion.Inverse(parentT.rotation) * q).Normalised();
			}
		}

		public Vector3 up
		{
			get { return rotation * new Vector3(0f, 1f, 0f); }
			set { rotation = Quaternion.FromTo(new Vector3(0f, 1f, 0f), value); }
		}

		// Euler degrees, about the object's own axes.
		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = (localRotation * Quaternion.Euler(eulerAngles)).Normalised();
		}

		// Turns +z towards the point, keeping +y towards world up.
		public void LookAt(Vector3 worldPosition)
		{
			rotation = Quaternion.LookRotation(worldPosition - position, new Vector3(0f, 1f, 0f));
		}

		// A child by name; "a/b" walks down the path.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z) + localPosition;
			return parentT == null ? v : parentT.TransformPoint(v);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}
	}

	// What StartCoroutine returns; a coroutine may yield it to wait for that one to finish.
	public sealed class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Coroutine waitFor;
		internal bool done;
		internal int born;
	}

	public class MonoBehaviour : Behaviour
	{
		// Behaviours with running coroutines, in the order they started them.
		internal static readonly List<MonoBehaviour> running = new List<MonoBehaviour>();
		internal List<Coroutine> coroutines = new List<Coroutine>();
		static int frame;

		// Runs the coroutine up to its first yield now, as Unity does; EngineHost.StepCoroutines
		// resumes it once a frame from the next frame on.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException("routine");
			Coroutine co = new Coroutine();
			co.born = frame;
			co.stack.Push(routine);
			coroutines.Add(co);
			if (!running.Contains(this)) running.Add(this);
			Step(co);
			return co;
		}

		// One resume: `yield return null`/0/a WWW waits one frame, a yielded IEnumerator runs to its
		// end first (stepped in the same frames), a yielded Coroutine is waited for.
		internal static void Step(Coroutine co)
		{
			if (co.waitFor != null) {
				if (!co.waitFor.done) return;
				co.waitFor = null;
			}
			while (co.stack.Count > 0) {
				IEnumerator e = co.stack.Peek();
				if (!e.MoveNext()) { co.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine) {
					if (((Coroutine)y).done) continue;
					co.waitFor = (Coroutine)y;
				}
				return;
			}
			co.done = true;
		}

		internal static void StepAll()
		{
			foreach (MonoBehaviour mb in running.ToArray()) {
				bool alive = !mb.destroyed && mb.gameObject != null && mb.gameObject.activeInHierarchy;
				foreach (Coroutine co in mb.coroutines.ToArray()) {
					if (!alive) co.done = true;
					if (co.done || co.born == frame) continue;
					Step(co);
				}
				mb.coroutines.RemoveAll(c => c.done);
				if (mb.coroutines.Count == 0) running.Remove(mb);
			}
			frame++;
		}

		internal override Component Clone()
		{
			MonoBehaviour m = (MonoBehaviour)base.Clone();
			m.coroutines = new List<Coroutine>();
			return m;
		}
	}
}
