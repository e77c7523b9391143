using System;
using UnityEngine;

// Math helpers of the game (angles in degrees unless the name says Rad).
public static class MathU
{
    public static class Angle
    {
        // wraps an angle into [-180, 180)
        public static float Round(float angle)
        {
            return angle - 360f * Mathf.Floor((angle + 180f) / 360f);
        }

        // wraps a into [-180, 180) and moves b by whole turns to within half a turn of a, so a..b interpolates the short way
        public static void Fit(ref float a, ref float b)
        {
            a = Round(a);
            b = a + Round(b - a);
        }

        public static void FitRad(ref float a, ref float b)
        {
            float da = a * Mathf.Rad2Deg, db = b * Mathf.Rad2Deg;
            Fit(ref da, ref db);
            a = da * Mathf.Deg2Rad;
            b = db * Mathf.Deg2Rad;
        }

        // signed angle from one direction to another, seen around the axis (both projected on the plane normal to it)
        public static float AroundAxis(Vector3 from, Vector3 to, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            Vector3 f = from - n * Vector3.Dot(from, n);
            Vector3 t = to - n * Vector3.Dot(to, n);
            return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(f, t)), Vector3.Dot(f, t)) * Mathf.Rad2Deg;
        }
    }

    // the value raised by a fraction (0.1 = +10%, negative lowers it)
    public static float Buffed(float value, float buff)
    {
        return value * (1f + buff);
    }

    public static int Buffed(int value, float buff)
    {
        return Mathf.RoundToInt(value * (1f + buff));
    }

    // moves value toward target: speeds up to maxSpeed over accelArea, slows down over the last decelArea, lands exactly on it
    public static void Arrive(ref float value, ref float speed, float target, float accelArea, float decelArea, float maxSpeed)
    {
        float d = target - value;
        float dist = Mathf.Abs(d);
        float s = ArriveSpeed(Mathf.Sign(d) * speed, dist, accelArea, decelArea, maxSpeed);
        if (float.IsPositiveInfinity(s) || s * Time.deltaTime >= dist)
        {
            value = target;
            speed = 0f;
        }
        else
        {
            value += Mathf.Sign(d) * s * Time.deltaTime;
            speed = Mathf.Sign(d) * s;
        }
    }

    public static void Arrive(ref Vector2 value, ref Vector2 speed, Vector2 target, float accelArea, float decelArea, float maxSpeed)
    {
        Vector2 d = target - value;
        float dist = d.magnitude;
        if (dist <= 0f)
        {
            speed = Vector2.zero;
            return;
        }
        Vector2 dir = d / dist;
        float s = ArriveSpeed(Vector2.Dot(speed, dir), dist, accelArea, decelArea, maxSpeed);
        if (float.IsPositiveInfinity(s) || s * Time.deltaTime >= dist)
        {
            value = target;
            speed = Vector2.zero;
        }
        else
        {
            value += dir * (s * Time.deltaTime);
            speed = dir * s;
        }
    }

    static float ArriveSpeed(float speed, float dist, float accelArea, float decelArea, float maxSpeed)
    {
        if (maxSpeed <= 0f || dist <= 0f)
            return float.PositiveInfinity;
        float top = decelArea > 0f ? Mathf.Min(maxSpeed, maxSpeed * Mathf.Sqrt(dist / decelArea)) : maxSpeed;
        if (accelArea <= 0f)
            return top;
        return Mathf.Min(Mathf.Max(speed, 0f) + maxSpeed * maxSpeed / (2f * accelArea) * Time.deltaTime, top);
    }

    // cosine ease-in: 0 at 0, 1 at 1
    public static float Coserp(float t)
    {
        return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
    }

    public static float GaussianWeight(float x, float sigma)
    {
        return (float)Math.Exp(-x * x / (2f * sigma * sigma)) / (Mathf.Sqrt(2f * Mathf.PI) * sigma);
    }

    // a random spin around z, tilted by the given degrees toward a random side
    public static Quaternion RandomRotation(float tilt)
    {
        float side = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
        Vector3 axis = new Vector3(Mathf.Cos(side), Mathf.Sin(side), 0f);
        return Quaternion.AngleAxis(tilt, axis) * Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.forward);
    }

    // pitch (radians) that lands a shell fired at speed from (sx,sy,sz) on (dx,dy,dz) under gravity (negative = down);
    // the flatter of the two arcs; out of reach, the 45 degree pitch that carries farthest
    public static bool CalcGrenadeAngle(double sx, double sy, double sz, double dx, double dy, double dz, double gravity, double speed, out double pitch)
    {
        double g = -gravity;
        double x = Math.Sqrt((dx - sx) * (dx - sx) + (dz - sz) * (dz - sz));
        double y = dy - sy;
        double v2 = speed * speed;
        if (x < 1e-6)
        {
            pitch = y >= 0 ? Math.PI / 2 : -Math.PI / 2;
            return true;
        }
        if (Math.Abs(g) < 1e-9)
        {
            pitch = Math.Atan2(y, x);
            return true;
        }
        double root = v2 * v2 - g * (g * x * x + 2 * y * v2);
        if (root < 0)
        {
            pitch = Math.PI / 4;
            return false;
        }
        pitch = Math.Atan2(v2 - Math.Sqrt(root), g * x);
        return true;
    }
}
