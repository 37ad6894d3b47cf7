// Stand-in for the Unity engine's Camera, GeometryUtility, Screen and ScreenOrientation.
using System;

namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        static Screen()
        {
            Host.resetting += () =>
            {
                width = 1920;
                height = 1080;
                fullScreen = true;
                orientation = ScreenOrientation.LandscapeLeft;
            };
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height) { SetResolution(width, height, fullScreen); }
    }

    // A perspective camera. Its transform looks down +z; the view matrix flips z as Unity's does.
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        float aspectValue;
        bool aspectSet;

        // Screen width over height unless a value was set.
        public float aspect
        {
            get { return aspectSet ? aspectValue : (float)Screen.width / Screen.height; }
            set { aspectValue = value; aspectSet = true; }
        }

        // The first active, enabled camera tagged "MainCamera", else the first active, enabled camera.

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Quaternion inv = Quaternion.Inverse(transform.rotation);
                Matrix4x4 worldToLocal = Matrix4x4.Rotate(inv) * Matrix4x4.Translate(-transform.position);
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * worldToLocal;
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
        }

        // A ray from the near plane through the screen point (pixels, origin bottom left).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tanY = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            float nx = pos.x / Screen.width * 2f - 1f;
            float ny = pos.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(nx * tanY * aspect, ny * tanY, 1f);
            Quaternion rot = transform.rotation;
            Vector3 origin = transform.position + rot * (local * nearClipPlane);
            return new Ray(origin, rot * local);
        }

        // Pixels (origin bottom left) and, in z, the distance in front of the camera in world units.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tanY = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            return new Vector3((local.x / (local.z * tanY * aspect) + 1f) * 0.5f * Screen.width, (local.y / (local.z * tanY) + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
        }

        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            Vector4 r0 = worldToProjectionMatrix.GetRow(0), r1 = worldToProjectionMatrix.GetRow(1);
            Vector4 r2 = worldToProjectionMatrix.GetRow(2), r3 = worldToProjectionMatrix.GetRow(3);
            return new[]
            {
                MakePlane(r3 + r0),
                MakePlane(r3 - r0),
                MakePlane(r3 + r1),
                MakePlane(r3 - r1),
                MakePlane(r3 + r2),
                MakePlane(r3 - r2)
            };
        }

        static Plane MakePlane(Vector4 p)
        {
            Vector3 n = new Vector3(p.x, p.y, p.z);
            float len = n.magnitude;
            Plane plane = new Plane();
            plane.normal = n / len;
            plane.distance = p.w / len;
            return plane;
        }

        // True when the box is inside or crosses every plane (its farthest corner along each normal is in front).
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal;
                float r = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
                if (Vector3.Dot(n, c) + p.distance + r < 0f) return false;
            }
            return true;
        }
    }
}
