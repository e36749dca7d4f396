// Stand-in for Unity's player loop: the life cycle of scripts (Awake, OnEnable, Start, FixedUpdate, Update,
// LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, Destroy at the end of the frame and scene loading
// through the builders a host registered by scene name (scenes are engine assets and are not files here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";
		internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static readonly List<string> sceneOrder = new List<string>();
		internal static string loadedLevelName = "";
		internal static int loadedLevel = -1;
		static string buildingScene;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
		static readonly List<LoadRequest> loads = new List<LoadRequest>();
		static int suspendWake;
		static readonly List<MonoBehaviour> pendingWake = new List<MonoBehaviour>();

		class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float time;
		}

		class LoadRequest
		{
			public string scene;
			public bool additive;
			public AsyncOperation operation;
			public int frame;
		}

		// Counts the resets: a host's reset is a new game process.
		internal static int Generation;

		internal static void Reset()
		{
			Generation++;
			foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList())
				DestroyNow(go);
			foreach (ScriptableObject so in scriptables.ToList())
				DestroyNow(so);
			objects.Clear();
			behaviours.Clear();
			scriptables.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			loads.Clear();
			pendingWake.Clear();
			suspendWake = 0;
			loadedLevelName = "";
			loadedLevel = -1;
			Time.Reset();
			Input.Reset();
			mouseDownOn = null;
			Random.InitState(0);
			PlayerPrefs.Reload();
			Resources.ClearCache();
		}

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && !g.isAsset).ToList(); }

		internal static void Register(GameObject go)
		{
			go.sceneName = buildingScene ?? loadedLevelName;
			objects.Add(go);
		}

		internal static void Register(ScriptableObject so) { scriptables.Add(so); }

		internal static void SuspendWake() { suspendWake++; }

		internal static void ResumeWake()
		{
			if (--suspendWake > 0)
				return;
			List<MonoBehaviour> waking = pendingWake.ToList();
			pendingWake.Clear();
			foreach (MonoBehaviour mb in waking)
				Wake(mb);
		}

		internal static void ComponentAdded(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null)
				return;
			behaviours.Add(mb);
			if (suspendWake > 0)
				pendingWake.Add(mb);
			else
				Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Send(mb, "Awake", null);
			}
			if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Messages.Send(mb, "OnEnable", null);
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled)
				return;
			mb.onEnableCalled = false;
			Messages.Send(mb, "OnDisable", null);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive || go.isAsset)
				return;
			foreach (GameObject g in go.Tree(true).ToList())
			{
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (now && suspendWake > 0)
						pendingWake.Add(mb);
					else if (now)
						Wake(mb);
					else if (mb.awoken)
					{
						Sleep(mb);
						StopCoroutines(mb, c => true);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || mb.gameObject == null || !mb.awoken || !mb.gameObject.activeInHierarchy)
				return;
			if (mb.enabled)
				Wake(mb);
			else
				Sleep(mb);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			var go = obj as GameObject;
			if (go != null)
			{
				if (go.transform.parent != null && !go.transform.parent.destroyed)
					go.transform.parent.children.Remove(go.transform);
				foreach (GameObject g in go.Tree(true).Reverse().ToList())
				{
					foreach (Component c in g.components.ToList())
						DestroyComponent(c);
					g.destroyed = true;
					objects.Remove(g);
				}
				return;
			}
			var component = obj as Component;
			// Destroying a Transform silently does nothing here; Unity refuses too, but logs an
			// error.
			if (component is Transform)
				return;
			if (component != null)
			{
				DestroyComponent(component);
				component.gameObject.components.Remove(component);
				return;
			}
			var so = obj as ScriptableObject;
			if (so != null)
			{
				Messages.Send(so, "OnDisable", null);
				Messages.Send(so, "OnDestroy", null);
				scriptables.Remove(so);
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				Sleep(mb);
				if (mb.awoken)
					Messages.Send(mb, "OnDestroy", null);
				StopCoroutines(mb, x => true);
				invokes.RemoveAll(i => i.target == mb);
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				return null;
			var co = new Coroutine(owner, routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return co;
			}
			// Listed before its first step, as Unity does, so that a StopAllCoroutines in that step stops it.
			coroutines.Add(co);
			Advance(co);
			if (co.done)
				coroutines.Remove(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner && match(c)).ToList())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		static void Advance(Coroutine co)
		{
			co.lastFrame = Time.frameCount;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.stack.Clear();
					break;
				}
				if (!more)
				{
					co.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					co.stack.Push((IEnumerator)current);
					continue;
				}
				co.wait = current;
				var seconds = current as WaitForSeconds;
				if (seconds != null)
					co.resumeTime = Time.time + seconds.seconds;
				return;
			}
			co.done = true;
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForSeconds)
				return Time.time >= co.resumeTime;
			if (w is Coroutine)
				return ((Coroutine)w).done;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			// Any other yielded value resumes on the next frame in the pass after Update, a
			// yielded WaitForFixedUpdate included; Unity resumes that one after the physics step
			// instead.
			return co.lastFrame < Time.frameCount;
		}

		static void RunCoroutines(Func<object, bool> phase)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done || !phase(co.wait) || !Ready(co))
					continue;
				Advance(co);
				if (co.done)
					coroutines.Remove(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + delay });
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in invokes.OrderBy(i => i.time).ToList())
			{
				if (entry.time > Time.time || !invokes.Contains(entry))
					continue;
				invokes.Remove(entry);
				if (entry.target.gameObject.activeInHierarchy)
					Messages.Call(entry.target, entry.method, null);
			}
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return behaviours.Where(b => !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy).ToList();
		}

		static void Dispatch(string message)
		{
			foreach (MonoBehaviour mb in Running())
			{
				if (mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy)
					continue;
				Messages.Send(mb, message, null);
			}
		}

		internal static void SendToAll(string message, object value)
		{
			foreach (MonoBehaviour mb in behaviours.Where(b => !b.destroyed && b.awoken && b.gameObject.activeInHierarchy).ToList())
				Messages.Send(mb, message, value);
		}

		static void RunStarts()
		{
			while (true)
			{
				List<MonoBehaviour> starting = Running().Where(b => !b.started).ToList();
				if (starting.Count == 0)
					return;
				foreach (MonoBehaviour mb in starting)
				{
					if (mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy)
						continue;
					mb.started = true;
					var routine = Messages.Call(mb, "Start", null) as IEnumerator;
					if (routine != null)
						StartCoroutine(mb, routine);
				}
			}
		}

		internal static void Frame()
		{
			Time.Advance();
			RunStarts();
			// The fixed steps catch up with Time.time without any cap; Unity limits the catch-up
			// through Time.maximumDeltaTime.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && Time.fixedDeltaTime > 0f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Dispatch("FixedUpdate");
			}
			SendMouseEvents();
			Dispatch("Update");
			RunCoroutines(w => !(w is WaitForEndOfFrame));
			RunInvokes();
			Dispatch("LateUpdate");
			RunCoroutines(w => w is WaitForEndOfFrame);
			foreach (KeyValuePair<float, Object> d in destroyQueue.Where(d => d.Key <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				if (!d.Value.destroyed)
					DestroyNow(d.Value);
			}
			RunLoads();
			Input.EndFrame();
		}

		static GameObject mouseDownOn;

		// Unity's mouse messages: OnMouseDown to the collider's object under a press, OnMouseUp to it at the release, and
		// OnMouseUpAsButton when released over it still.
		static void SendMouseEvents()
		{
			// Only the press and release of button 0 are handled; Unity also sends OnMouseEnter,
			// OnMouseOver, OnMouseExit and OnMouseDrag, which this stub never sends.
			if (Input.GetMouseButtonDown(0))
			{
				mouseDownOn = ObjectUnderMouse();
				if (mouseDownOn != null)
					mouseDownOn.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetMouseButtonUp(0) && mouseDownOn != null)
			{
				GameObject down = mouseDownOn;
				mouseDownOn = null;
				down.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
				if (down != null && ObjectUnderMouse() == down)
					down.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
			}
		}

		// The nearest collider's object under the mouse through the enabled cameras, the front camera first.
		static GameObject ObjectUnderMouse()
		{
			foreach (Camera cam in Object.FindObjectsOfType<Camera>().Where(c => c.enabled).OrderByDescending(c => c.depth))
			{
				RaycastHit hit;
				if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask & Physics.DefaultRaycastLayers))
					return hit.collider.gameObject;
			}
			return null;
		}

		internal static AsyncOperation RequestLoad(string scene, bool additive, bool async)
		{
			if (!sceneBuilders.ContainsKey(scene))
			{
				Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var request = new LoadRequest { scene = scene, additive = additive, frame = Time.frameCount };
			if (async)
				request.operation = new AsyncOperation();
			loads.Add(request);
			return request.operation;
		}

		static void RunLoads()
		{
			foreach (LoadRequest request in loads.ToList())
			{
				if (request.operation != null && request.frame == Time.frameCount)
					continue;
				if (request.operation != null && !request.operation.allowSceneActivation)
				{
					request.operation.progress = 0.9f;
					continue;
				}
				loads.Remove(request);
				Load(request.scene, request.additive);
				if (request.operation != null)
				{
					request.operation.progress = 1f;
					request.operation.isDone = true;
				}
			}
		}

		static void Load(string scene, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject root in SceneObjects().Where(g => g.transform.parent == null && g.sceneName != DontDestroyOnLoadScene).ToList())
					DestroyNow(root);
				loadedLevelName = scene;
				loadedLevel = sceneOrder.IndexOf(scene);
			}
			Build(scene);
			if (!additive)
				SendToAll("OnLevelWasLoaded", loadedLevel);
		}

		internal static void Build(string scene)
		{
			string outer = buildingScene;
			buildingScene = scene;
			SuspendWake();
			try
			{
				sceneBuilders[scene]();
			}
			finally
			{
				buildingScene = outer;
				ResumeWake();
			}
		}

		internal static void Step(int frames)
		{
			for (int i = 0; i < frames && !Application.quitRequested; i++)
				Frame();
		}
	}
}
