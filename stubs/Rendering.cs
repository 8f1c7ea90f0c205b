// A stand-in for the Unity engine: meshes, renderers, materials, textures, the animator and the camera. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public Material material;

        /// <summary>
        /// Reads and writes the same field as material, whereas Unity's material getter gives this
        /// renderer its own copy of the shared material.
        /// </summary>
        public Material sharedMaterial
        {
            get => material;
            set => material = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public Color GetPixel(int x, int y) => pixels[y * width + x];

        // Nothing to upload: the stand-in does not render.
        public void Apply() { }
    }

    public class Animator : Component
    {
        // The stand-in's own: the method that a trigger's clip calls as its animation event.
        public Dictionary<string, string> events = new Dictionary<string, string>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetTrigger(string name)
        {
            // The event's method is called at once, within this call, not when the clip reaches it
            // as in Unity.
            if (events.TryGetValue(name, out string method)) EngineLoop.SendToObject(gameObject, method);
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
    }

    // A perspective camera on a 1920 x 1080 screen.
    public class Camera : Component
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2) * position.z;
            float halfWidth = halfHeight * pixelWidth / pixelHeight;
            Vector3 local = new Vector3((position.x / pixelWidth * 2 - 1) * halfWidth, (position.y / pixelHeight * 2 - 1) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
