// A stand-in for the Unity engine, written for these scripts: 脚本用到的内置组件。
// 没有画面，也没有声音设备：界面只保存状态，声音写一行文字。
namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
    }

    public class RectTransform : Transform
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Component
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    // 正交相机，屏幕为 16:9 的像素
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// The screen is fixed at 1280 by 720 here, while in Unity these values follow the real
        /// render target.
        /// </summary>
        public int pixelWidth = 1280;
        public int pixelHeight = 720;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            float aspect = (float)pixelWidth / pixelHeight;
            return new Vector3(
                transform.position.x + (position.x / pixelWidth * 2f - 1f) * orthographicSize * aspect,
                transform.position.y + (position.y / pixelHeight * 2f - 1f) * orthographicSize,
                transform.position.z + position.z);
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Canvas : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; } = true;

        public void Stop() {
            isPlaying = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
            // This only prints a line, whereas Unity plays the clip from a temporary AudioSource.
            System.Console.WriteLine($"sound {clip.name} at {position}");
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public RectTransform rectTransform => (RectTransform)transform;
    }
}
