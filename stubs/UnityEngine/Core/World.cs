// Stand-in for Unity's player loop: the scene's objects, the lifecycle messages, the frame order, destroys and scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class World
    {
        /// <summary>
        /// Each frame advances the clocks by exactly this much unscaled time, whatever the wall
        /// time, whereas Unity's deltaTime is the measured length of the frame.
        /// </summary>
        internal const double FrameTime = 1.0 / 60;

        // Times are compared with this slack: waits are floats, the clocks doubles.
        internal const double Eps = 1e-5;

        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
            internal bool gone;
        }

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly MainScheduler scheduler = new MainScheduler();
        internal static int version;
        internal static bool building;
        private static List<Component> pendingStarts = new List<Component>();
        private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        private static string sceneToLoad;
        private static Component[] live = new Component[0];
        private static int liveVersion = -1;

        internal static void Setup(GameObject g, string name, Transform t)
        {
            g.name = name;
            t.go = g;
            g.tr = t;
            g.components.Add(t);
        }

        /// <summary>The object and its descendants in hierarchy order; activeOnly follows activeSelf below the root.</summary>
        internal static List<GameObject> Tree(GameObject root, bool activeOnly, bool withTemplates = false)
        {
            var list = new List<GameObject>();
            void Add(GameObject g)
            {
                list.Add(g);
                foreach (Transform child in g.tr.children)
                {
                    if ((!activeOnly || child.go.active) && (withTemplates || !child.go.template))
                    {
                        Add(child.go);
                    }
                }
            }

            Add(root);
            return list;
        }

        /// <summary>Scene objects in hierarchy order (templates left out).</summary>
        internal static List<GameObject> Scene(bool activeOnly) =>
            roots.ToArray().Where(r => (!activeOnly || r.go.active) && !r.go.template && !r.go.destroyed).SelectMany(r => Tree(r.go, activeOnly)).ToList();

        internal static string PathOf(GameObject g) => g.tr.parentT == null ? g.name : PathOf(g.tr.parentT.go) + "/" + g.name;

        /// <summary>The index-th (from 0) active scene object named name or whose path ends with "/name".</summary>
        internal static GameObject FindByPath(string name, int index) => Scene(true).Where(g => ("/" + PathOf(g)).EndsWith("/" + name)).ElementAtOrDefault(index);

        /// <summary>Scene objects (and components) of the type, in hierarchy order.</summary>
        internal static List<Object> SceneObjects(Type type, bool includeInactive, bool firstOnly)
        {
            IEnumerable<Object> all = Scene(!includeInactive).SelectMany(g => g.components.Prepend<Object>(g));
            all = all.Where(o => type.IsInstanceOfType(o) && !o.dying);
            return (firstOnly ? all.Take(1) : all).ToList();
        }

        /// <summary>The components of live objects in hierarchy order, rebuilt when the hierarchy changed.</summary>
        internal static Component[] LiveComponents()
        {
            if (liveVersion != version)
            {
                live = Scene(true).SelectMany(g => g.components).ToArray();
                liveVersion = version;
            }

            return live;
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.active == value)
            {
                return;
            }

            bool wasLive = g.IsLive;
            g.active = value;
            version++;
            LiveChanged(g, wasLive);
        }

        internal static void LiveChanged(GameObject g, bool wasLive)
        {
            if (!building && wasLive != g.IsLive)
            {
                (wasLive ? (Action<GameObject>)Deactivate : Activate)(g);
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.on == value)
            {
                return;
            }

            b.on = value;
            if (building || b.destroyed || !b.go.IsLive)
            {
                return;
            }

            (value ? (Action<Component>)Wake : Disable)(b);
        }

        /// <summary>Awake and OnEnable, object by object down the hierarchy, for everything now live.</summary>
        internal static void Activate(GameObject g) => Tree(g, true).ForEach(o => Array.ForEach(o.components.ToArray(), Wake));

        private static void Deactivate(GameObject g)
        {
            List<GameObject> tree = Tree(g, true);
            Coroutines.StopOn(new HashSet<GameObject>(tree));
            tree.ForEach(o => Array.ForEach(o.components.ToArray(), Disable));
        }

        private static void Wake(Component c)
        {
            if (c.destroyed || c.dying || !c.go.IsLive)
            {
                return;
            }

            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Call(c, "Awake");
            }

            if (!c.destroyed && !c.enableDelivered && c.IsEnabled && c.go.IsLive)
            {
                c.enableDelivered = true;
                Messages.Call(c, "OnEnable");
                if (!c.started && !c.startQueued)
                {
                    c.startQueued = true;
                    pendingStarts.Add(c);
                }
            }
        }

        private static void Disable(Component c)
        {
            if (c.enableDelivered)
            {
                c.enableDelivered = false;
                Messages.Call(c, "OnDisable");
            }
        }

        private static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                List<Component> list = pendingStarts;
                pendingStarts = new List<Component>();
                foreach (Component c in list)
                {
                    c.startQueued = false;
                    if (!c.started && !c.destroyed && c.enableDelivered && c.go.IsLive)
                    {
                        c.started = true;
                        Messages.Call(c, "Start");
                    }
                }
            }
        }

        private static void Phase(string message)
        {
            foreach (Component c in LiveComponents())
            {
                if (c.started && c.enableDelivered && !c.destroyed && Messages.Find(c.GetType(), message, 0) != null && c.go.IsLive)
                {
                    Messages.Call(c, message);
                }
            }
        }

        /// <summary>Sends a message to every enabled component of every live object (OnApplicationPause, OnApplicationQuit).</summary>
        internal static void Broadcast(string message, object value, bool hasValue)
        {
            foreach (Component c in LiveComponents())
            {
                if (c.enableDelivered && !c.destroyed && c.go.IsLive)
                {
                    Messages.Send(c, message, value, hasValue);
                }
            }
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type + " to " + g.name);
                return null;
            }

            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(g.tr is RectTransform))
                {
                    ReplaceTransform(g);
                }

                return type.IsInstanceOfType(g.tr) ? g.tr : null;
            }

            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type required in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && g.GetComponent(required) == null)
                    {
                        AddComponent(g, required);
                    }
                }
            }

            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            version++;
            if (!building)
            {
                Wake(c);
            }

            return c;
        }

        /// <summary>Unity swaps a Transform for a RectTransform when one is added; values, parent and children stay.</summary>
        private static void ReplaceTransform(GameObject g)
        {
            Transform old = g.tr;
            var rt = new RectTransform { go = g, parentT = old.parentT };
            rt.CopyFrom(old);
            List<Transform> siblings = old.parentT != null ? old.parentT.children : roots;
            siblings[siblings.IndexOf(old)] = rt;
            old.children.ForEach(child => child.parentT = rt);
            rt.children.AddRange(old.children);
            old.children.Clear();
            old.destroyed = true;
            g.components[0] = rt;
            g.tr = rt;
            version++;
        }

        internal static void DestroyLater(Object o, float delay) => destroys.Add(new KeyValuePair<Object, double>(o, Time.now + delay));

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed || o.dying)
            {
                return;
            }

            switch (o)
            {
                case GameObject g:
                    DestroyTree(g);
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
                    break;
                case Component c:
                    c.dying = true;
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.Stop(co => ReferenceEquals(co.owner, mb));
                    }

                    Disable(c);
                    if (c.awoken)
                    {
                        Messages.Call(c, "OnDestroy");
                    }

                    c.go.components.Remove(c);
                    c.destroyed = true;
                    CancelInvokes(i => ReferenceEquals(i.owner, c));
                    version++;
                    break;
                default:
                    o.dying = true;
                    Messages.Call(o, "OnDisable");
                    Messages.Call(o, "OnDestroy");
                    o.destroyed = true;
                    break;
            }
        }

        /// <summary>OnDisable then OnDestroy down the whole hierarchy, then every object and component is gone.</summary>
        private static void DestroyTree(GameObject g)
        {
            List<GameObject> tree = Tree(g, false, true);
            foreach (GameObject o in tree)
            {
                o.dying = true;
                o.components.ForEach(c => c.dying = true);
            }

            Coroutines.StopOn(new HashSet<GameObject>(tree));
            tree.ForEach(o => Array.ForEach(o.components.ToArray(), Disable));
            tree.ForEach(o => o.components.FindAll(c => c.awoken).ForEach(c => Messages.Call(c, "OnDestroy")));

            (g.tr.parentT != null ? g.tr.parentT.children : roots).Remove(g.tr);
            foreach (GameObject o in tree)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }

            CancelInvokes(i => i.owner.destroyed);
            version++;
        }

        internal static void CancelInvokes(Predicate<Invocation> match)
        {
            invokes.ForEach(i => i.gone |= match(i));
            invokes.RemoveAll(i => i.gone);
        }

        private static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.gone || i.due > Time.now + Eps)
                {
                    continue;
                }

                i.gone = true;
                if (Messages.Find(i.owner.GetType(), i.method, 0) == null)
                {
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                }
                else
                {
                    Messages.Call(i.owner, i.method);
                }
            }

            invokes.RemoveAll(i => i.gone);
        }

        private static void RunDestroys()
        {
            List<KeyValuePair<Object, double>> due = destroys.FindAll(d => d.Value <= Time.now + Eps);
            destroys.RemoveAll(d => d.Value <= Time.now + Eps);
            due.ForEach(d => DestroyNow(d.Key));
        }

        /// <summary>
        /// One frame: queued task continuations, pending Starts, the fixed steps (FixedUpdate, physics, triggers,
        /// WaitForFixedUpdate), Update, coroutines, Invokes, LateUpdate, WaitForEndOfFrame, destroys, scene load.
        /// </summary>
        internal static void RunFrame()
        {
            Time.frameCount++;
            Time.delta = FrameTime * Time.timeScale;
            Time.now += Time.delta;
            Time.unscaledNow += FrameTime;
            scheduler.Drain();
            RunStarts();
            for (int steps = 0; Time.fixedDeltaTime > 0 && Time.fixedNow + Time.fixedDeltaTime <= Time.now + Eps; steps++)
            {
                // Unity bounds catch-up steps with Time.maximumDeltaTime. Here only a run of 1000
                // steps stops the loop, and the fixed clock then jumps to the frame's time,
                // dropping the missed steps.
                if (steps == 1000)
                {
                    Time.fixedNow = Time.now;
                    break;
                }

                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixed = true;
                try
                {
                    RunStarts();
                    Phase("FixedUpdate");
                    Physics2D.Step(Time.fixedDeltaTime);
                    Coroutines.Resume(Coroutines.Wait.Fixed);
                }
                finally
                {
                    Time.inFixed = false;
                }
            }

            RunStarts();
            Phase("Update");
            Coroutines.Resume(Coroutines.Wait.Frame);
            RunInvokes();
            Phase("LateUpdate");
            Coroutines.Resume(Coroutines.Wait.EndOfFrame);
            RunDestroys();
            Input.EndFrame();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                Unload(false);
                Build(name);
            }
        }

        /// <summary>Destroys the scene's objects; everything also takes DontDestroyOnLoad objects, templates and all pending work.</summary>
        internal static void Unload(bool everything)
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<Transform> doomed = roots.FindAll(r => everything || !r.go.persistent && !r.go.template);
                if (doomed.Count == 0)
                {
                    break;
                }

                doomed.ForEach(r => DestroyNow(r.go));
            }

            destroys.RemoveAll(d => d.Key.destroyed);
            pendingStarts.RemoveAll(c => c.destroyed);
            if (everything)
            {
                destroys.Clear();
                invokes.Clear();
                pendingStarts.Clear();
                Coroutines.running.Clear();
                Physics2D.Clear();
                scheduler.Clear();
                sceneToLoad = null;
            }
        }

        /// <summary>Runs the scene's builder without messages, then Awake and OnEnable on every live object.</summary>
        internal static void Build(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                throw new ArgumentException("No scene registered as " + name);
            }

            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }

            version++;
            roots.FindAll(r => r.go.IsLive).ForEach(r => Activate(r.go));
        }

        internal static void RequestLoad(string name)
        {
            sceneToLoad = scenes.ContainsKey(name) ? name : sceneToLoad;
            if (sceneToLoad != name)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
            }
        }

        internal static void Template(GameObject g)
        {
            bool wasLive = g.IsLive;
            g.template = true;
            version++;
            if (wasLive && !building)
            {
                Deactivate(g);
            }
        }
    }

    /// <summary>
    /// The main loop's task scheduler: frames run as tasks on it, so continuations queued without a scheduler
    /// (TaskScheduler.Current) wait in its queue and run on the main loop at the start of the next frame.
    /// </summary>
    internal sealed class MainScheduler : TaskScheduler
    {
        [ThreadStatic]
        private static bool onMain;

        /// <summary>
        /// Unity runs main-thread await continuations through its SynchronizationContext. Here they
        /// wait in this queue, which is emptied only by Drain at the top of each RunFrame.
        /// </summary>
        private readonly Queue<Task> queue = new Queue<Task>();

        protected override void QueueTask(Task task)
        {
            lock (queue)
            {
                queue.Enqueue(task);
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => onMain && TryExecuteTask(task);

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (queue)
            {
                return queue.ToArray();
            }
        }

        internal void Drain()
        {
            while (true)
            {
                Task task;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        return;
                    }

                    task = queue.Dequeue();
                }

                TryExecuteTask(task);
            }
        }

        internal void Clear()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }

        /// <summary>Runs the action on the main loop (inline when already there); its exception is rethrown.</summary>
        internal void Run(Action action)
        {
            if (onMain)
            {
                action();
                return;
            }

            onMain = true;
            try
            {
                var task = new Task(action);
                task.RunSynchronously(this);
                if (task.IsFaulted)
                {
                    ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
                }
            }
            finally
            {
                onMain = false;
            }
        }
    }
}
