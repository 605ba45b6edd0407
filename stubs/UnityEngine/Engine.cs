// A stand-in for the Unity engine, written for these scripts: 场景里的对象与组件，
// 以及一步 0.02 秒的帧循环（Start、FixedUpdate、物理、Update）。不画图，不放声音。
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // 克隆预制体：复制每个组件，指向原物体的字段改指克隆
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            GameObject clone = new GameObject(original.name + "(Clone)") { tag = original.tag };
            Dictionary<object, object> map = new Dictionary<object, object> { [original] = clone, [original.transform] = clone.transform };
            foreach (Component component in original.components.Where(c => c != original.transform)) {
                // Components are shallow copies here, so lists and other references that do not
                // point into the original object are shared with it; Unity copies serialized
                // fields.
                Component copy = component.Copy();
                map[component] = copy;
                clone.components.Add(copy);
            }
            foreach (Component copy in clone.components) {
                for (System.Type type = copy.GetType(); type != typeof(Object); type = type.BaseType) {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (field.GetValue(copy) is Object value && map.TryGetValue(value, out object target)) {
                            field.SetValue(copy, target);
                        }
                    }
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.transform.localScale = original.transform.localScale;
            return clone;
        }

        // 在这一步结束时生效
        public static void Destroy(Object obj) {
            // Only GameObjects can be destroyed here. Passing a component throws
            // InvalidCastException, whereas Unity removes just that component.
            Engine.destroyed.Add((GameObject)obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object {
            return Engine.scene.SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            // RectTransform 取代原来的 Transform
            if (component is Transform t && transform != null) {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Any tag string is accepted here and an unknown one gives null, while Unity throws for a
        /// tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.scene.FirstOrDefault(g => g.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is always 0.02 here, with exactly one FixedUpdate per Update. In Unity,
        /// deltaTime follows the real frame time and FixedUpdate may run zero or several times a
        /// frame.
        /// </summary>
        public static float deltaTime => Engine.step;
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public static class Input
    {
        // 屏幕像素坐标，由宿主设置
        public static Vector3 mousePosition;
    }

    public static class Application
    {
        public static event System.Action quitting;

        /// <summary>
        /// This only raises quitting, whereas a Unity player would also exit.
        /// </summary>
        public static void Quit() {
            quitting?.Invoke();
        }
    }

    // 代替 Unity 的运行循环
    public static class Engine
    {
        internal const float step = 0.02f;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();
        internal static int activeScene;
        internal static int? loading;
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // 构建设置里的场景，按编号搭建
        public static readonly List<System.Action> scenes = new List<System.Action>();

        // 预制体不在场景里：不更新，也找不到
        public static GameObject Prefab(string name) {
            GameObject prefab = new GameObject(name);
            scene.Remove(prefab);
            return prefab;
        }

        public static void Step() {
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started)) {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started)) {
                Send(b, "FixedUpdate");
            }
            Physics();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started)) {
                Send(b, "Update");
            }
            Time.timeSinceLevelLoad += step;

            scene.RemoveAll(destroyed.Contains);
            destroyed.Clear();
            if (loading is int index) {
                loading = null;
                scene.Clear();
                touching.Clear();
                Time.timeSinceLevelLoad = 0f;
                activeScene = index;
                scenes[index]();
            }
        }

        private static List<MonoBehaviour> Behaviours() {
            return scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        }

        // 脚本里的异常像 Unity 一样记下来，循环继续
        private static void Send(MonoBehaviour b, string message, params object[] args) {
            try {
                b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
            } catch (TargetInvocationException e) {
                System.Console.Error.WriteLine(e.InnerException);
            }
        }

        // 刚体按速度移动，碰撞体都是触发器
        private static void Physics() {
            // Trigger pairs are tested here even when neither object has a Rigidbody2D, and only
            // circle colliders take part. Unity sends trigger messages only when at least one of
            // the two has a Rigidbody2D.
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) {
                body.transform.position += (Vector3)(body.velocity * step);
            }
            CircleCollider2D[] colliders = Object.FindObjectsOfType<CircleCollider2D>();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++) {
                for (int j = i + 1; j < colliders.Length; j++) {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject != b.gameObject && ((Vector2)(a.transform.position - b.transform.position)).magnitude < a.radius + b.radius) {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in now.Except(touching).ToList()) {
                Trigger(a, b, "OnTriggerEnter2D");
            }
            foreach ((Collider2D a, Collider2D b) in touching.Except(now).ToList()) {
                Trigger(a, b, "OnTriggerExit2D");
            }
            touching = now;
        }

        // 消息发给两边的每个脚本；已离开场景的不再收到
        private static void Trigger(Collider2D a, Collider2D b, string message) {
            foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) }) {
                if (scene.Contains(self.gameObject)) {
                    foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList()) {
                        Send(behaviour, message, other);
                    }
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        // 在这一步结束时生效
        public static void LoadScene(int sceneBuildIndex) {
            Engine.loading = sceneBuildIndex;
        }

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
    }
}
