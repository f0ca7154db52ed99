// Stands in for UnityEngine.Rect, Bounds, Ray and Plane.
using System;

namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public float xMin { get { return x; } set { float m = xMax; x = value; width = m - x; } }
        public float yMin { get { return y; } set { float m = yMax; y = value; height = m - y; } }
        public float xMax { get { return x + width; } set { width = value - x; } }
        public float yMax { get { return y + height; } set { height = value - y; } }

        public void Set(float left, float top, float w, float h) { x = left; y = top; width = w; height = h; }

        public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }

        public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }
        public override bool Equals(object other) { return other is Rect && this == (Rect)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
        public override string ToString() { return MathsFormat.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }

    public struct Bounds
    {
        public Vector3 center;
        Vector3 mExtents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; mExtents = size * 0.5f; }

        public Vector3 size { get { return mExtents * 2f; } set { mExtents = value * 0.5f; } }
        public Vector3 min { get { return center - mExtents; } }
        public Vector3 max { get { return center + mExtents; } }

        public void SetMinMax(Vector3 min, Vector3 max) { mExtents = (max - min) * 0.5f; center = min + mExtents; }
        public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }

        public override string ToString() { return "Center: " + center + ", Extents: " + mExtents; }
    }

    public struct Ray
    {
        public Vector3 origin;
        Vector3 mDirection;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; mDirection = direction.normalized; }

        public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }
        public Vector3 GetPoint(float distance) { return origin + mDirection * distance; }
        public override string ToString() { return "Origin: " + origin + ", Dir: " + mDirection; }
    }

    public struct Plane
    {
        Vector3 mNormal;
        float mDistance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { mNormal = inNormal.normalized; mDistance = -Vector3.Dot(mNormal, inPoint); }

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, mNormal), ndot = -Vector3.Dot(ray.origin, mNormal) - mDistance;
            if (Math.Abs(vdot) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
