// Plain stand-in for the Unity engine: built-in components that keep their values (colliders, Rigidbody2D,
// Animator, renderers, Sprite, audio, Camera). No physics simulation, animation, drawing or sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public bool OverlapPoint(Vector2 point) { return isActiveAndEnabled && Contains(point); }
        internal virtual bool Contains(Vector2 point) { return false; }
    }

    // Axis-aligned box: centre = position + offset * scale, size * |scale|; rotation is ignored.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override bool Contains(Vector2 p)
        {
            var s = transform.lossyScale;
            var pos = transform.position;
            float cx = pos.x + offset.x * s.x, cy = pos.y + offset.y * s.y;
            return Math.Abs(p.x - cx) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(p.y - cy) <= Math.Abs(size.y * s.y) / 2;
        }
    }

    public enum ForceMode2D { Force, Impulse }

    // Keeps its values; AddForce changes velocity (Force over one 0.02 s physics step, Impulse at once).
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1;
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += force / mass * (mode == ForceMode2D.Force ? 0.02f : 1);
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
    }

    // What the receiver is told about the other object; the contact normal points from the other to the receiver.
    public class Collision2D
    {
        internal Collision2D(GameObject receiver, GameObject other, Collider2D otherCollider)
        {
            gameObject = other;
            collider = otherCollider;
            rigidbody = other.GetComponent<Rigidbody2D>();
            Vector2 a = receiver.transform.position, b = other.transform.position;
            contacts = new[] { new ContactPoint2D { point = (a + b) / 2, normal = (a - b).normalized } };
        }
        public GameObject gameObject { get; }
        public Collider2D collider { get; }
        public Rigidbody2D rigidbody { get; }
        public ContactPoint2D[] contacts { get; }
    }

    // Records the state played, bools and triggers (a set trigger reads true through GetBool, as in Unity).
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        string state;
        public float speed { get; set; } = 1;
        public void Play(string stateName) { state = stateName; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) { return state == name; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Sprite : Object
    {
        internal Sprite(Rect rect) { this.rect = rect; }
        public Rect rect { get; }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip(float length) { this.length = length; }
        public float length { get; }
    }

    // isPlaying: from Play until Stop, or until the clip's length has passed in real time (unless it loops);
    // also while a PlayOneShot clip lasts.
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] float playStart, oneShotEnd;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;

        public bool isPlaying
        {
            get
            {
                float now = Time.realtimeSinceStartup;
                return (playing && clip != null && (loop || now - playStart < clip.length)) || now < oneShotEnd;
            }
        }
        public void Play() { playing = true; playStart = Time.realtimeSinceStartup; }
        public void Stop() { playing = false; oneShotEnd = 0; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShotEnd = Math.Max(oneShotEnd, Time.realtimeSinceStartup + clip.length); }
    }

    public enum DepthTextureMode { None }
    public enum RenderingPath { VertexLit }
    public enum CameraClearFlags { SolidColor }

    // A plain orthographic view of Screen.width x Screen.height pixels, centred on the camera; rotation ignored.
    public class Camera : Behaviour
    {
        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var go in Engine.All())
                    foreach (var c in go.components)
                        if (c is Camera cam && cam.isActiveAndEnabled)
                        {
                            if (go.tag == "MainCamera") return cam;
                            first ??= cam;
                        }
                return first;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public float depth { get; set; }
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public int cullingMask { get; set; } = -1;
        public DepthTextureMode depthTextureMode { get; set; }
        public Color backgroundColor { get; set; }
        public RenderingPath renderingPath { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public bool useOcclusionCulling { get; set; } = true;

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2 * orthographicSize, p.z + v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3(((w.x - p.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                               ((w.y - p.y) / (2 * orthographicSize) + 0.5f) * Screen.height, w.z - p.z);
        }
    }
}
