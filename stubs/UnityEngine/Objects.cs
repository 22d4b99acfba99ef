// Stand-in for Unity's engine: objects, components and the transform hierarchy that src/ calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		private string m_name;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		// Clones a GameObject with its children; references inside the copy point at the copies.
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)(Object)Player.Clone((GameObject)(Object)original, position, rotation);
		}

		// Carried out at the end of the frame.
		public static void Destroy(Object obj)
		{
			Player.Destroy(obj);
		}

		// A destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			return Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other) { return base.Equals(other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static bool Alive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		internal Object Copy()
		{
			return (Object)MemberwiseClone();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true;
		internal bool m_inScene;

		// Joins the loaded scene, or makes an asset inside Player.Assets.
		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			if (!Player.s_makingAssets) {
				Player.Join(this);
			}
		}

		internal GameObject(GameObject original)
		{
			name = original.name;
			m_active = original.m_active;
			Attach(new Transform());
		}

		public Transform transform { get { return (Transform)m_components[0]; } }

		public bool activeSelf { get { return m_active; } }

		public bool activeInHierarchy
		{
			get { return m_active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			m_active = value;
			if (value) {
				Player.Wake(this);
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component);
			Player.Wake(this);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in m_components) {
				if (component is T found && !component.m_destroyed) {
					return found;
				}
			}
			return null;
		}

		internal void Attach(Component component)
		{
			component.m_gameObject = this;
			m_components.Add(component);
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return m_gameObject.transform; } }

		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>() where T : Component
		{
			return m_gameObject.GetComponent<T>();
		}

		// Called on a fresh copy made by Instantiate, for state that the copy must not share.
		internal virtual void Cloned() { }
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;

		public void StartCoroutine(IEnumerator routine)
		{
			Player.StartCoroutine(this, routine);
		}

		internal override void Cloned()
		{
			m_awoken = false;
			m_started = false;
		}
	}

	// Position is kept relative to the parent; rotation and scale are the object's own.
	public class Transform : Component
	{
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		private Transform m_parent;

		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Vector3 position
		{
			get { return m_parent is null ? m_localPosition : m_parent.position + m_localPosition; }
			set { m_localPosition = m_parent is null ? value : value - m_parent.position; }
		}

		public Transform parent
		{
			get { return m_parent; }
			set {
				Vector3 world = position;
				m_parent?.m_children.Remove(this);
				m_parent = value;
				m_parent?.m_children.Add(this);
				position = world;
			}
		}
	}
}
