// Stands in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and
// Transform, with the members the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original)
		{
			Transform t = (original as GameObject ?? ((Component)original).gameObject).transform;
			return Instantiate(original, t.localPosition, t.localRotation);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = src.CloneTree(null);
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			Player.AddTree(copy, true);
			return original is GameObject ? copy : copy.components[src.components.IndexOf((Component)original)];
		}
		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) { Player.destroyQueue.Add(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool inScene;
		internal bool keep;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			AttachNew(new Transform());
			Player.AddTree(this, false);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		internal bool activeInHierarchy
		{
			get { Transform p = transform.parent; return activeSelf && (p == null || p.gameObject.activeInHierarchy); }
		}
		/// <summary>Unity 4's flag: sets this object alone; reads whether it is active in the scene.</summary>
		public bool active
		{
			get { return activeInHierarchy; }
			set { activeSelf = value; Player.WakeTree(this); }
		}
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in transform.Walk()) t.gameObject.activeSelf = state;
			Player.WakeTree(this);
		}

		internal Component AttachNew(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public T AddComponent<T>() where T : Component, new()
		{
			T c = (T)AttachNew(new T());
			if (inScene) Player.WakeTree(this);
			return c;
		}
		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components) if (c is T) return c as T;
			return null;
		}
		public T GetComponentInChildren<T>() where T : class
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}
		/// <summary>This object first, then its children depth first; inactive objects are left out.</summary>
		public T[] GetComponentsInChildren<T>() where T : class
		{
			List<T> list = new List<T>();
			foreach (Transform t in transform.Walk()) {
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components) if (c is T) list.Add(c as T);
			}
			return list.ToArray();
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Player.objects)
				if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		/// <summary>Copies this object, its components' state and its children; references inside the copied tree point at the copies.</summary>
		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			bool top = map == null;
			if (top) map = new Dictionary<Object, Object>();
			GameObject go = new GameObject(this, map);
			foreach (Transform child in transform.children) child.gameObject.CloneTree(map).transform.SetParentRaw(go.transform);
			if (top) foreach (Object o in map.Values) if (o is GameObject g) foreach (Component c in g.components) c.Remap(map);
			return go;
		}
		GameObject(GameObject src, Dictionary<Object, Object> map)
		{
			name = src.name;
			tag = src.tag;
			layer = src.layer;
			activeSelf = src.activeSelf;
			map[src] = this;
			foreach (Component c in src.components) map[c] = AttachNew(c.Copy());
			((Transform)components[0]).children = new List<Transform>();
			((Transform)components[0]).parent = null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(); }
		public AudioSource audio { get { return gameObject.audio; } }
		public Collider collider { get { return gameObject.collider; } }
		public Camera camera { get { return gameObject.camera; } }
		public Animation animation { get { return gameObject.animation; } }

		/// <summary>Engine components copy their whole state; scripts copy their public fields into a fresh instance, as Unity's serializer does.</summary>
		internal virtual Component Copy() { return (Component)MemberwiseClone(); }
		internal virtual void Remap(Dictionary<Object, Object> map) { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal override Component Copy()
		{
			Component c = (Component)Activator.CreateInstance(GetType());
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				object v = f.GetValue(this);
				if (v is Array a && !(v is Object[])) v = a.Clone();
				f.SetValue(c, v);
			}
			return c;
		}
		internal override void Remap(Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (f.GetValue(this) is Object o && map.TryGetValue(o, out Object n)) f.SetValue(this, n);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Player.Call(this, methodName, null, false));
		}
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = this, routine = routine };
			Player.Step(co);
			if (!co.done) Player.coroutines.Add(co);
			return co;
		}
	}

	/// <summary>A running coroutine: it resumes once its wait is over.</summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float waitUntil;
		internal int resumeFrame;
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Transform : Component
	{
		internal Transform parent_;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parent_; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				SetParentRaw(value);
				position = p;
				rotation = r;
			}
		}
		internal void SetParentRaw(Transform p)
		{
			if (parent_ != null) parent_.children.Remove(this);
			parent_ = p;
			if (p != null) p.children.Add(this);
		}
		internal IEnumerable<Transform> Walk()
		{
			yield return this;
			foreach (Transform c in children.ToArray())
				foreach (Transform t in c.Walk()) yield return t;
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parent_ == null ? m : parent_.localToWorldMatrix * m;
			}
		}
		public Vector3 position
		{
			get { return parent_ == null ? localPosition : parent_.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = parent_ == null ? value : parent_.localToWorldMatrix.inverse.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation : parent_.rotation * localRotation; }
			set { localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

		/// <summary>Moves along this object's own axes.</summary>
		public void Translate(Vector3 v) { position = position + rotation * v; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		/// <summary>Turns about this object's own axes.</summary>
		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
		public void LookAt(Vector3 target)
		{
			Vector3 d = target - position;
			if (d.magnitude > 1e-5f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}
	}
}
