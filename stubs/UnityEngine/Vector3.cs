// A stand-in for the Unity engine, which cannot run here: the vector and angle math that the
// game's scripts call.
using System;

namespace UnityEngine;

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 up
    {
        get { return new Vector3(0, 1, 0); }
    }

    public float magnitude
    {
        get { return (float)Math.Sqrt(x * x + y * y + z * z); }
    }

    /// <summary>
    /// A vector too short to have a direction gives zero.
    /// </summary>
    public Vector3 normalized
    {
        get { return magnitude > 1e-5f ? this * (1 / magnitude) : new Vector3(0, 0, 0); }
    }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 toTarget = target - current;
        float distance = toTarget.magnitude;
        if (distance <= maxDistanceDelta || distance == 0)
        {
            return target;
        }
        return current + toTarget * (maxDistanceDelta / distance);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3 operator -(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static Vector3 operator *(Vector3 a, float d)
    {
        return new Vector3(a.x * d, a.y * d, a.z * d);
    }

    /// <summary>
    /// Equal when closer than 1e-5.
    /// </summary>
    public static bool operator ==(Vector3 a, Vector3 b)
    {
        return (a - b).magnitude < 1e-5f;
    }

    public static bool operator !=(Vector3 a, Vector3 b)
    {
        return !(a == b);
    }

    public override bool Equals(object other)
    {
        // This is approximate, like ==; Unity's Equals compares the parts exactly, so vectors 1e-6
        // apart differ there.
        return other is Vector3 && this == (Vector3)other;
    }

    public override int GetHashCode()
    {
        return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }
}

public static class Mathf
{
    public const float Rad2Deg = (float)(180 / Math.PI);

    public static float Atan2(float y, float x)
    {
        return (float)Math.Atan2(y, x);
    }

    public static float Abs(float f)
    {
        return Math.Abs(f);
    }

    /// <summary>
    /// The shortest signed turn from current to target, in (-180, 180].
    /// </summary>
    public static float DeltaAngle(float current, float target)
    {
        float delta = ((target - current) % 360 + 360) % 360;
        return delta > 180 ? delta - 360 : delta;
    }

    public static float MoveTowardsAngle(float current, float target, float maxDelta)
    {
        float delta = DeltaAngle(current, target);
        // At a delta of exactly maxDelta this returns target, but Unity returns current plus the
        // delta: 350 toward 10 by 20 gives 10 here and 370 in Unity.
        if (Math.Abs(delta) <= maxDelta)
        {
            return target;
        }
        return current + Math.Sign(delta) * maxDelta;
    }
}
