// Stand-in for the Unity engine: Camera and its projection, LayerMask, Rigidbody, Resources, TextAsset, AudioClip, AnimationCurve.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Camera
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        /// <summary>The enabled camera of an active object tagged MainCamera, else the first enabled one.</summary>
        public static Camera main
        {
            get
            {
                Camera[] all = FindObjectsOfType<Camera>();
                // Falls back to any camera when none is tagged MainCamera, unlike Unity, where
                // Camera.main is then null.
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        /// <summary>
        /// The camera always fills the whole screen in this stub, unlike Unity, where its rect can
        /// take up only part of the screen and so sets the aspect and the screen mapping.
        /// </summary>
        private static Rect PixelRect => new Rect(0f, 0f, Screen.width, Screen.height);
        private static float Aspect => (float)Screen.width / Screen.height;

        public Matrix4x4 projectionMatrix => orthographic
            ? Matrix4x4.Ortho(-orthographicSize * Aspect, orthographicSize * Aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
            : Matrix4x4.Perspective(fieldOfView, Aspect, nearClipPlane, farClipPlane);

        // Half the view's height at one unit of depth (perspective) or in all (orthographic).
        private float HalfHeight(float depth) => orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>x, y from 0 to 1 across the view; z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            return new Vector3(local.x / (h * Aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var local = new Vector3((position.x * 2f - 1f) * h * Aspect, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = PixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = PixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        /// <summary>A ray from the near plane through a viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        internal override string Describe() => orthographic ? $"[camera ortho {orthographicSize:0.##}{(enabled ? "" : " off")}]" : $"[camera fov {fieldOfView:0.##}{(enabled ? "" : " off")}]";
    }

    public struct LayerMask
    {
        // The engine's built-in layers and the project's own, as its tag manager would list them.
        private static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
            { ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5, ["Highlight"] = 8 };

        private int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };
        public static int NameToLayer(string layerName) => Layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Only stored here, as no physics runs; in Unity it keeps the physics simulation from
        /// rotating the body.
        /// </summary>
        public bool freezeRotation { get; set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Registered.TryGetValue(path, out Object o) ? o as T : null;

        /// <summary>Puts an asset where Load finds it, as the project's Resources folders hold it (the host does this at start).</summary>
        public static void Register(string path, Object asset) => Registered[path] = asset;

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing and is done at once, unlike Unity, where the unloading runs over later
            // frames.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class AudioClip : Object { }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys.OrderBy(k => k.time).ToArray(); }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// <summary>Cubic Hermite between the keys around time, clamped to the first and last key.</summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                       + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
