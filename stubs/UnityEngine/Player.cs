// Stand-in for Unity's engine: the player loop, which the host drives one frame at a time, with
// its scenes, coroutines, time and touches. Player is the stand-in's own entry for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		private const double FRAME_SECONDS = 0.02;

		private const BindingFlags MESSAGE_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		private static readonly List<GameObject> s_scene = new List<GameObject>();
		private static readonly List<Routine> s_routines = new List<Routine>();
		private static readonly List<Object> s_toDestroy = new List<Object>();
		private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
		private static string s_pendingScene;
		private static bool s_building;
		private static long s_frame;
		internal static bool s_makingAssets;

		private class Routine
		{
			public MonoBehaviour owner;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public long frame;
			public double time;
		}

		internal static double Now { get { return s_frame * FRAME_SECONDS; } }

		// The objects of the loaded scene, parents before their children.
		public static IReadOnlyList<GameObject> objects { get { return s_scene; } }

		public static void Register(string scene, Action build)
		{
			s_builders[scene] = build;
		}

		// Objects made inside belong to no scene: they get no messages and survive scene loads.
		public static void Assets(Action make)
		{
			s_makingAssets = true;
			try {
				make();
			}
			finally {
				s_makingAssets = false;
			}
		}

		// Destroys the loaded scene, builds the named one and wakes its objects.
		public static void Load(string scene)
		{
			Console.WriteLine("scene: " + scene);
			foreach (GameObject go in s_scene.ToArray()) {
				Kill(go);
			}
			s_routines.Clear();
			s_toDestroy.Clear();
			s_pendingScene = null;
			s_building = true;
			try {
				s_builders[scene]();
			}
			finally {
				s_building = false;
			}
			foreach (GameObject go in s_scene.ToArray()) {
				if (go.transform.parent is null) {
					AwakeTree(go);
				}
			}
		}

		public static void Run(float seconds)
		{
			for (long frames = (long)Math.Round(seconds / FRAME_SECONDS); frames > 0; frames--) {
				Frame();
			}
		}

		// One frame: the touches are Input.touches for this frame alone.
		public static void Frame(params Touch[] touches)
		{
			s_frame++;
			Input.touches = touches;
			// FixedUpdate runs exactly once a frame here, while Unity runs it zero or more times a
			// frame, depending on its fixed time step.
			Tick("FixedUpdate");
			Tick("Update");
			foreach (Routine routine in s_routines.ToArray()) {
				if (!Object.Alive(routine.owner) || !routine.owner.gameObject.activeInHierarchy) {
					s_routines.Remove(routine);
				}
				else if (s_frame >= routine.frame && Now >= routine.time - 1e-6) {
					Step(routine);
				}
			}
			foreach (Object obj in s_toDestroy.ToArray()) {
				Kill(obj);
			}
			s_toDestroy.Clear();
			Input.touches = new Touch[0];
			if (s_pendingScene != null) {
				Load(s_pendingScene);
			}
		}

		internal static void LoadScene(string scene)
		{
			if (!s_builders.ContainsKey(scene)) {
				Console.WriteLine("error: scene '" + scene + "' is not registered");
				return;
			}
			s_pendingScene = scene;
		}

		internal static void Join(GameObject go)
		{
			go.m_inScene = true;
			s_scene.Add(go);
			foreach (Transform child in go.transform.m_children) {
				Join(child.gameObject);
			}
		}

		// Awake for the components that have not had it, once their object is active in a scene.
		internal static void Wake(GameObject go)
		{
			if (go.m_inScene && !s_building) {
				AwakeTree(go);
			}
		}

		private static void AwakeTree(GameObject go)
		{
			if (!go.activeInHierarchy) {
				return;
			}
			foreach (Component component in go.m_components.ToArray()) {
				if (component is MonoBehaviour behaviour && !behaviour.m_awoken) {
					behaviour.m_awoken = true;
					Send(behaviour, "Awake");
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray()) {
				AwakeTree(child.gameObject);
			}
		}

		internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
		{
			var copies = new Dictionary<Object, Object>();
			GameObject root = Copy(original, null, copies);
			root.name = original.name + "(Clone)";
			root.transform.position = position;
			root.transform.rotation = rotation;
			foreach (Object copy in copies.Values) {
				if (copy is MonoBehaviour behaviour) {
					Remap(behaviour, copies);
				}
			}
			if (!s_makingAssets) {
				Join(root);
				Wake(root);
			}
			return root;
		}

		private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
		{
			var go = new GameObject(original);
			copies[original] = go;
			copies[original.transform] = go.transform;
			go.transform.parent = parent;
			go.transform.m_localPosition = original.transform.m_localPosition;
			go.transform.rotation = original.transform.rotation;
			go.transform.localScale = original.transform.localScale;
			foreach (Component component in original.m_components) {
				if (!(component is Transform)) {
					var copy = (Component)component.Copy();
					go.Attach(copy);
					copy.Cloned();
					copies[component] = copy;
				}
			}
			foreach (Transform child in original.transform.m_children) {
				Copy(child.gameObject, go.transform, copies);
			}
			return go;
		}

		// Points the copied script's references into the original hierarchy at their copies.
		private static void Remap(MonoBehaviour behaviour, Dictionary<Object, Object> copies)
		{
			for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
				foreach (FieldInfo field in type.GetFields(MESSAGE_FLAGS)) {
					if (field.GetValue(behaviour) is Object value && copies.TryGetValue(value, out Object copy)) {
						field.SetValue(behaviour, copy);
					}
				}
			}
		}

		internal static void Destroy(Object obj)
		{
			if (!s_toDestroy.Contains(obj)) {
				s_toDestroy.Add(obj);
			}
		}

		private static void Kill(Object obj)
		{
			if (obj.m_destroyed) {
				return;
			}
			obj.m_destroyed = true;
			if (obj is Component component) {
				component.gameObject.m_components.Remove(component);
				return;
			}
			var go = (GameObject)obj;
			foreach (Transform child in go.transform.m_children.ToArray()) {
				Kill(child.gameObject);
			}
			foreach (Component each in go.m_components) {
				each.m_destroyed = true;
			}
			go.transform.parent?.m_children.Remove(go.transform);
			s_scene.Remove(go);
		}

		// Start before the first FixedUpdate or Update, then the message, on every active script.
		private static void Tick(string message)
		{
			var behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in s_scene) {
				foreach (Component component in go.m_components) {
					if (component is MonoBehaviour behaviour && behaviour.m_awoken) {
						behaviours.Add(behaviour);
					}
				}
			}
			foreach (MonoBehaviour behaviour in behaviours) {
				if (!behaviour.m_started) {
					behaviour.m_started = true;
					Send(behaviour, "Start");
				}
				Send(behaviour, message);
			}
		}

		// Messages are found by name whatever their access; an exception is printed and play goes on.
		private static void Send(MonoBehaviour behaviour, string message)
		{
			if (behaviour.m_destroyed || !behaviour.gameObject.activeInHierarchy) {
				return;
			}
			Type type = behaviour.GetType();
			if (!s_messages.TryGetValue((type, message), out MethodInfo method)) {
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethod(message, MESSAGE_FLAGS, null, Type.EmptyTypes, null);
				}
				s_messages[(type, message)] = method;
			}
			try {
				method?.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e) {
				PrintError(e.InnerException);
			}
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var started = new Routine { owner = owner };
			started.stack.Push(routine);
			s_routines.Add(started);
			Step(started);
		}

		// Runs to the next yield: null waits a frame, WaitForSeconds its time, an IEnumerator runs first.
		private static void Step(Routine routine)
		{
			try {
				while (routine.stack.Count > 0) {
					IEnumerator top = routine.stack.Peek();
					if (!top.MoveNext()) {
						routine.stack.Pop();
						continue;
					}
					if (top.Current is IEnumerator inner) {
						routine.stack.Push(inner);
						continue;
					}
					routine.frame = s_frame + 1;
					routine.time = top.Current is WaitForSeconds wait ? Now + wait.m_seconds : 0;
					return;
				}
			}
			catch (Exception e) {
				PrintError(e);
			}
			s_routines.Remove(routine);
		}

		private static void PrintError(Exception e)
		{
			Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Time.time here grows by exactly 0.02 s each frame, whereas in Unity it follows real
		/// elapsed time.
		/// </summary>
		public static float time { get { return (float)Player.Now; } }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public static class Input
	{
		public static Touch[] touches { get; internal set; } = new Touch[0];
	}

	/// <summary>
	/// Only position and phase are kept here; Unity's Touch also carries fingerId, deltaPosition
	/// and other members.
	/// </summary>
	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// There is no Stationary or Canceled here, which Unity's TouchPhase has.
	/// </summary>
	public enum TouchPhase
	{
		Began,
		Moved,
		Ended
	}
}
