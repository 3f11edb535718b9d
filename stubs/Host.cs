// Stand-in for the Unity player that hosts the scripts (not Unity itself): the scene list, the player
// loop with its plain 2D physics and trigger messages, and the keyboard. The example program and the
// tests drive it; the game's scripts only reach it through the stand-in's UnityEngine types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>The scene builders, by build index; each makes its objects as Unity would load them.</summary>
        public static readonly List<Action> scenes = new List<Action>();
        public static int scene = -1;
        public static bool quit;
        internal static int pendingScene = -1;
        internal static readonly List<GameObject> world = new List<GameObject>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly List<GameObject> doomed = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private const float Gravity = -9.81f;
        private const float Skin = 1e-4f;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wait;
        }

        /// <summary>Replaces the loaded scene with a fresh build of scene <paramref name="index"/> and wakes it.</summary>
        public static void Load(int index)
        {
            world.ForEach(o => o.destroyed = true);
            world.Clear();
            touching.Clear();
            routines.Clear();
            scene = index;
            scenes[index]();
            foreach (var root in world.Where(o => o.transform.parent == null).ToArray())
            {
                Wake(root);
            }
        }

        /// <summary>Takes a template (a prefab) and its children out of the scene: it only serves Instantiate.</summary>
        public static GameObject Asset(GameObject template)
        {
            world.Remove(template);
            template.transform.children.ForEach(c => Asset(c.gameObject));
            return template;
        }

        /// <summary>Runs <paramref name="frames"/> frames with these keys held; they go down on the first.</summary>
        public static void Hold(ICollection<KeyCode> keys, int frames)
        {
            for (int i = 0; i < frames && !quit; i++)
            {
                held.Clear();
                held.UnionWith(keys);
                down.Clear();
                if (i == 0) down.UnionWith(keys);
                Frame();
            }
        }

        /// <summary>A button press: the public handler of that name on a live script runs, then one frame.</summary>
        public static void Click(string handler)
        {
            var button = Live<MonoBehaviour>().FirstOrDefault(b => b.GetType().GetMethod(handler, Type.EmptyTypes) != null);
            if (button == null) Console.WriteLine($"no button calls {handler}");
            else button.GetType().GetMethod(handler, Type.EmptyTypes).Invoke(button, BindingFlags.DoNotWrapExceptions, null, null, null);
            Hold(Array.Empty<KeyCode>(), 1);
        }

        private static void Frame()
        {
            // Every frame lasts a fixed 0.02 s times timeScale and runs FixedUpdate and physics at
            // most once. Unity measures the real frame time and may run FixedUpdate several times,
            // or not at all, in one frame.
            Time.deltaTime = 0.02f * Time.timeScale;
            foreach (var b in Live<MonoBehaviour>().Where(b => !b.started)) Begin(b);
            if (Time.timeScale > 0)
            {
                Call("FixedUpdate");
                Step(Time.deltaTime);
            }
            var waiting = routines.ToArray();
            Call("Update");
            foreach (var r in waiting)
            {
                if (!world.Contains(r.owner.gameObject) || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if ((r.wait -= Time.deltaTime) <= 0)
                {
                    routines.Remove(r);
                    Resume(r);
                }
            }
            Call("LateUpdate");
            foreach (var o in doomed) Asset(o);
            doomed.Clear();
            if (pendingScene >= 0)
            {
                Load(pendingScene);
                pendingScene = -1;
            }
        }

        internal static void Resume(Routine routine)
        {
            if (routine.body.MoveNext())
            {
                routine.wait = routine.body.Current is WaitForSeconds w ? w.seconds : 0;
                routines.Add(routine);
            }
        }

        /// <summary>The scripts' components of type T on active, not destroyed objects of the scene.</summary>
        internal static List<T> Live<T>()
        {
            return world.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
        }

        private static void Call(string message)
        {
            foreach (var b in Live<MonoBehaviour>())
            {
                if (!b.enabled || b.gameObject.destroyed || !b.gameObject.activeInHierarchy) continue;
                if (!b.started && message == "Update") Begin(b);
                Send(b, message);
            }
        }

        private static void Begin(MonoBehaviour b)
        {
            if (!b.enabled) return;
            b.started = true;
            Send(b, "Start");
        }

        private static void Send(Component target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                methods[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>Awake on each script of an active object (and its active children) that has not had it.</summary>
        internal static void Wake(GameObject o)
        {
            if (!o.activeInHierarchy) return;
            foreach (var b in o.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (var child in o.transform.children.ToArray()) Wake(child.gameObject);
        }

        internal static void Destroy(GameObject o)
        {
            o.destroyed = true;
            doomed.Add(o);
        }

        /// <summary>Copies an object, its children and its components' fields; references inside the copy point at the copy.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original, null, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (var type = pair.Key.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(pair.Key);
                        if (value is Object o && map.ContainsKey(o)) value = map[o];
                        // Unity's Instantiate copies only serialized fields and gives serialized
                        // lists their own copies. Here every field is copied, private ones too;
                        // arrays are cloned, while a List or Dictionary stays shared with the
                        // original.
                        if (value is Array array) value = array.Clone();
                        field.SetValue(pair.Value, value);
                    }
                }
            }
            Wake(copy);
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            map[original] = copy;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                map[c] = copy.AddComponent(c.GetType());
            }
            original.transform.children.ForEach(c => Copy(c.gameObject, copy.transform, map));
            return copy;
        }

        /// <summary>
        /// Moves each body by its velocity and gravity, pushes it out of solid boxes along the axis it
        /// moved on, then sends trigger Enter/Stay/Exit to both sides of each pair that has a body.
        /// </summary>
        private static void Step(float dt)
        {
            // Only BoxCollider2D takes part here. Other colliders, such as a PolygonCollider2D,
            // neither block nor trigger, unlike in Unity.
            var boxes = Live<BoxCollider2D>();
            var bodyOf = boxes.ToDictionary(b => b, b => b.GetComponentInParent<Rigidbody2D>());
            var solid = boxes.Where(b => !b.isTrigger).ToList();
            foreach (var body in Live<Rigidbody2D>())
            {
                var v = body.velocity;
                bool holdY = (body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0;
                v.y = holdY ? 0 : v.y + Gravity * body.gravityScale * dt;
                var mine = solid.Where(b => bodyOf[b] == body).ToList();
                var others = solid.Except(mine).ToList();
                // A blocked move only pushes the box back out and zeroes that axis's speed. There
                // is no friction, bounce, mass or rotation, which Unity's physics has.
                v.x = Move(body.transform, mine, others, new Vector3(v.x * dt, 0), v.x);
                if (!holdY) v.y = Move(body.transform, mine, others, new Vector3(0, v.y * dt), v.y);
                body.velocity = v;
            }
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var a = bodyOf[boxes[i]];
                    var b = bodyOf[boxes[j]];
                    if ((boxes[i].isTrigger || boxes[j].isTrigger) && (a != null || b != null) && a != b && Overlap(boxes[i], boxes[j]))
                    {
                        now.Add((boxes[i], boxes[j]));
                    }
                }
            }
            foreach (var pair in now) Touch(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p))) Touch(pair, "OnTriggerExit2D");
            touching = now;
        }

        private static void Touch((BoxCollider2D a, BoxCollider2D b) pair, string message)
        {
            if (message != "OnTriggerExit2D" && (pair.a.gameObject.destroyed || pair.b.gameObject.destroyed)) return;
            foreach (var s in pair.a.gameObject.components.OfType<MonoBehaviour>().ToArray()) Send(s, message, pair.b);
            foreach (var s in pair.b.gameObject.components.OfType<MonoBehaviour>().ToArray()) Send(s, message, pair.a);
        }

        private static float Move(Transform t, List<BoxCollider2D> mine, List<BoxCollider2D> others, Vector3 step, float speed)
        {
            if (step.x == 0 && step.y == 0) return speed;
            t.position += step;
            foreach (var a in mine)
            {
                foreach (var b in others.Where(b => Overlap(a, b)))
                {
                    var (amin, amax) = Bounds(a);
                    var (bmin, bmax) = Bounds(b);
                    t.position += step.x > 0 ? new Vector3(bmin.x - amax.x, 0) : step.x < 0 ? new Vector3(bmax.x - amin.x, 0)
                        : step.y > 0 ? new Vector3(0, bmin.y - amax.y) : new Vector3(0, bmax.y - amin.y);
                    speed = 0;
                }
            }
            return speed;
        }

        private static (Vector3, Vector3) Bounds(BoxCollider2D box)
        {
            var centre = box.transform.position + (Vector3)box.offset;
            var half = new Vector3(box.size.x / 2, box.size.y / 2);
            return (centre - half, centre + half);
        }

        private static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            var (amin, amax) = Bounds(a);
            var (bmin, bmax) = Bounds(b);
            return amin.x < bmax.x - Skin && amax.x > bmin.x + Skin && amin.y < bmax.y - Skin && amax.y > bmin.y + Skin;
        }
    }
}
