// A stand-in for the Unity engine: Transform, a local pose under a parent.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        // The angles in degrees (0 to 360) that Quaternion.Euler turns back into the rotation; with x at 90 or 270 the whole turn about y is in y.
        public Vector3 eulerAngles
        {
            get
            {
                Quaternion turn = rotation;
                Vector3 forward = turn * Vector3.forward, right = turn * Vector3.right, up = turn * Vector3.up;
                bool locked = Mathf.Abs(forward.y) > 0.999999f;
                return new Vector3(Degrees(Mathf.Atan2(-forward.y, Mathf.Sqrt(forward.x * forward.x + forward.z * forward.z))),
                    Degrees(locked ? Mathf.Atan2(-right.z, right.x) : Mathf.Atan2(forward.x, forward.z)), locked ? 0 : Degrees(Mathf.Atan2(right.y, up.y)));
            }
        }

        private static float Degrees(float radians) => (radians * Mathf.Rad2Deg + 360) % 360;

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches only a direct child's name, while Unity's Find also takes a slash-separated path
        /// down the hierarchy.
        /// </summary>
        public Transform Find(string name) => children.Find(child => child.name == name);

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            Vector3 local = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = parent;
            if (parent != null) parent.children.Add(this);
            // Only position and rotation are kept here, while Unity also adjusts localScale to
            // keep the world scale; this leaves localScale as it was.
            if (worldPositionStays) SetPositionAndRotation(worldPosition, worldRotation);
            EngineLoop.ActivationChanged(gameObject, wasActive, gameObject.activeInHierarchy);
        }
    }
}
