/*
 * Stateless geometry helpers for aiming and intersection tests: distance from a ray, range checks,
 * intercept time, fall time, launch angle, and quadratic roots, which CrossLineSegmentAndCircle
 * uses to clip a segment against a circle.
 */
using System;

using UnityEngine;

public static class MathUtils
{
    public const float Epsilon = 0.0001f;

    /// <summary>
    /// distance * ray.direction = cross (point - ray.origin, ray.direction)
    /// </summary>
    /// <param name="ray">Ray, direction is normalized.</param>
    /// <returns>distance</returns>
    public static float DistanceToLine(Ray ray, Vector3 point)
    {
        // The cross product's magnitude is |direction|·|offset|·sinθ, which equals the
        // perpendicular distance only when direction has length 1.
        return Vector3.Cross(ray.direction, point - ray.origin).magnitude;
    }

    public static bool IsBetween(float x, float border1, float border2)
    {
        // Both ends are inclusive and the borders may come in either order, so IsBetween(5, 10, 0)
        // is true.
        return (border1 <= x && x <= border2) || (border2 <= x && x <= border1);
    }

    /// <summary>
    /// Ignores Y
    /// </summary>
    /// <returns>Projectile time</returns>
    public static float ClosestTimeOfApproach(Vector3 A, Vector3 projectileDirection, Vector3 targetPosition, Vector3 targetVelocity)
    {
        // n is normal to the plane spanned by the projectile direction and the target velocity.
        // Subtracting d·n from A − targetPosition projects that offset onto the plane. The x and z
        // components are then solved for time, which divides by projectileDirection.z, so that
        // value must be nonzero.
        Vector3 n = Vector3.Cross(projectileDirection, targetVelocity).normalized;
        float d = Vector3.Dot(A - targetPosition, n);
        Vector3 n1 = - d * n + A - targetPosition;
        return (projectileDirection.x * n1.z / projectileDirection.z - n1.x)
            / (projectileDirection.x * targetVelocity.z / projectileDirection.z - targetVelocity.x);
    }

    public static float GetDropTime(float height)
    {
        // Follows h = g·t²/2, with Physics.gravity.y taken as negative; e.g. a height of 19.62
        // under gravity −9.81 gives sqrt(4) = 2 seconds.
        return Mathf.Sqrt(2 * height / -Physics.gravity.y);
    }

    /// <summary>
    /// Calculate shot elevation (Ground-to-Ground)
    /// </summary>
    /// <returns>shot vertical elevation angle (NaN if target is not reachable)</returns>
    public static float AimAt(Vector3 origin, Vector3 target, float gravity, float velocity, bool shelter)
    {
        float dh = (new Vector3(origin.x, 0, origin.z) - new Vector3(target.x, 0, target.z)).magnitude;
        float dv = target.y - origin.y;
        
        // These are the coefficients of a quadratic in the squared horizontal speed, built from
        // the horizontal distance dh and the height difference dv. A negative discriminant means
        // no angle reaches the target, so NaN is returned.
        float a = dh * dh + dv * dv;
        float b = - velocity * velocity * dh * dh - dv * gravity * dh * dh;
        float c = gravity * gravity / 4f * dh * dh * dh * dh;

        float discr = b * b - 4 * a * c;
        if (discr < 0)
        {
            return float.NaN;
        } else
        {
            discr = Mathf.Sqrt(discr);
        }

        // shelter takes the smaller root, which gives a smaller cosine and so a steeper angle.
        // Acos returns a non-negative angle in radians, and the y1/y2 check flips its sign when
        // the downward shot lands nearer target.y.
        float v2sin2_1 = (-b + discr * (shelter ? -1 : 1)) / (2f * a);
        float vsin_1 = Mathf.Sqrt(v2sin2_1);

        float cos_1 = vsin_1 / velocity;
        float sin_1 = Mathf.Acos(cos_1);

        float t = dh / vsin_1;
        float y1 = (gravity / 2 * t * t + Mathf.Sin(sin_1) * velocity * t + origin.y);
        float y2 = (gravity / 2 * t * t + Mathf.Sin(- sin_1) * velocity * t + origin.y);

        float diff1 = Math.Abs(target.y - y1);
        float diff2 = Math.Abs(target.y - y2);
        if (diff2 < diff1)
        {
            sin_1 = - sin_1;
        }
        
        return sin_1;
    }

    public static float Sqr(float f)
    {
        return f * f;
    }

    public static bool IsPowerOf2(int x)
    {
        return (x & (x - 1)) == 0;
    }

    public static void SqaureEq(float A, float B, float C, out float x1, out float x2)
    {
        float Det = B * B - 4 * A * C;
        if (Det < 0)
        {
            x1 = float.NaN;
            x2 = float.NaN;
        }
        else
        {
            Det = Mathf.Sqrt(Det);

            x1 = (-B - Det) / (2 * A);
            x2 = (-B + Det) / (2 * A);
        }
    }

    public static void CrossLineSegmentAndCircle(Vector3 A, Vector3 v, Vector3 C, float r,
        out float t1, out float t2)
    {
        //x and y
        float A_ = v.x * v.x + v.y * v.y;
        // Solves |A + t·v − C|² = r² in the XY plane only, then keeps only roots in [0, 1], which
        // lie on the segment. For example, A=(0,0), v=(2,0), C=(1,0) and r=0.5 give t1=0.25 and
        // t2=0.75. A NaN from SqaureEq fails both range tests and stays NaN.
        float B = 2 * (A.x - C.x) * v.x + 2 * (A.y - C.y) * v.y;
        float C_ = ((A.x - C.x) * (A.x - C.x) + (A.y - C.y) * (A.y - C.y) - r * r);

        SqaureEq(A_, B, C_, out t1, out t2);

        if (t1 < 0 || t1 > 1)
        {
            t1 = float.NaN;
        }

        if (t2 < 0 || t2 > 1)
        {
            t2 = float.NaN;
        }
    }
}
