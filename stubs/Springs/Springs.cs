// Stand-in for the numeric springs (CjLib-style FloatSpring, Vector2Spring, Vector3Spring,
// Vector4Spring, QuaternionSpring) that Seldario.Utils.Springs steps each frame. The project names
// them without a namespace import, so they are in the global namespace. Each spring keeps its value
// and velocity and tracks a target: damped oscillation by angular frequency and damping ratio
// (implicit Euler, stable for any step), by frequency and half-life, or plain exponential decay.
// The package is not on this machine.
using UnityEngine;

public struct FloatSpring
{
    public float Value;
    public float Velocity;

    /// <summary>Damped spring toward target: angularFrequency in rad/s, dampingRatio 1 for critical damping.</summary>
    public float TrackDampingRatio(float targetValue, float angularFrequency, float dampingRatio, float deltaTime)
    {
        float f = 1f + 2f * deltaTime * dampingRatio * angularFrequency;
        float oo = angularFrequency * angularFrequency, hoo = deltaTime * oo, hhoo = deltaTime * hoo;
        float detInv = 1f / (f + hhoo);
        float x = (f * Value + deltaTime * Velocity + hhoo * targetValue) * detInv;
        Velocity = (Velocity + hoo * (targetValue - Value)) * detInv;
        Value = x;
        return Value;
    }

    /// <summary>Oscillates at frequency (Hz) with an amplitude that halves every halfLife seconds.</summary>
    public float TrackHalfLife(float targetValue, float frequency, float halfLife, float deltaTime)
    {
        if (halfLife < 1e-4f) { Value = targetValue; Velocity = 0f; return Value; }
        float omega = frequency * 2f * Mathf.PI;
        float zeta = omega > 0f ? Mathf.Log(2f) / (omega * halfLife) : 1f;
        return TrackDampingRatio(targetValue, omega, zeta, deltaTime);
    }

    /// <summary>Closes half of the remaining distance every halfLife seconds, without overshoot.</summary>
    public float TrackExponential(float targetValue, float halfLife, float deltaTime)
    {
        if (halfLife < 1e-4f) { Velocity = 0f; Value = targetValue; return Value; }
        float previous = Value;
        Value = targetValue + (Value - targetValue) * Mathf.Pow(0.5f, deltaTime / halfLife);
        Velocity = deltaTime > 0f ? (Value - previous) / deltaTime : 0f;
        return Value;
    }
}

public struct Vector2Spring
{
    public FloatSpring X, Y;
    public Vector2 Value { get => new Vector2(X.Value, Y.Value); set { X.Value = value.x; Y.Value = value.y; } }
    public Vector2 Velocity { get => new Vector2(X.Velocity, Y.Velocity); set { X.Velocity = value.x; Y.Velocity = value.y; } }
    public Vector2 TrackDampingRatio(Vector2 target, float angularFrequency, float dampingRatio, float deltaTime)
        => new Vector2(X.TrackDampingRatio(target.x, angularFrequency, dampingRatio, deltaTime), Y.TrackDampingRatio(target.y, angularFrequency, dampingRatio, deltaTime));
    public Vector2 TrackHalfLife(Vector2 target, float frequency, float halfLife, float deltaTime)
        => new Vector2(X.TrackHalfLife(target.x, frequency, halfLife, deltaTime), Y.TrackHalfLife(target.y, frequency, halfLife, deltaTime));
    public Vector2 TrackExponential(Vector2 target, float halfLife, float deltaTime)
        => new Vector2(X.TrackExponential(target.x, halfLife, deltaTime), Y.TrackExponential(target.y, halfLife, deltaTime));
}

public struct Vector3Spring
{
    public FloatSpring X, Y, Z;
    public Vector3 Value { get => new Vector3(X.Value, Y.Value, Z.Value); set { X.Value = value.x; Y.Value = value.y; Z.Value = value.z; } }
    public Vector3 Velocity { get => new Vector3(X.Velocity, Y.Velocity, Z.Velocity); set { X.Velocity = value.x; Y.Velocity = value.y; Z.Velocity = value.z; } }
    public Vector3 TrackDampingRatio(Vector3 target, float angularFrequency, float dampingRatio, float deltaTime)
        => new Vector3(X.TrackDampingRatio(target.x, angularFrequency, dampingRatio, deltaTime), Y.TrackDampingRatio(target.y, angularFrequency, dampingRatio, deltaTime), Z.TrackDampingRatio(target.z, angularFrequency, dampingRatio, deltaTime));
    public Vector3 TrackHalfLife(Vector3 target, float frequency, float halfLife, float deltaTime)
        => new Vector3(X.TrackHalfLife(target.x, frequency, halfLife, deltaTime), Y.TrackHalfLife(target.y, frequency, halfLife, deltaTime), Z.TrackHalfLife(target.z, frequency, halfLife, deltaTime));
    public Vector3 TrackExponential(Vector3 target, float halfLife, float deltaTime)
        => new Vector3(X.TrackExponential(target.x, halfLife, deltaTime), Y.TrackExponential(target.y, halfLife, deltaTime), Z.TrackExponential(target.z, halfLife, deltaTime));
}

public struct Vector4Spring
{
    public FloatSpring X, Y, Z, W;
    public Vector4 Value { get => new Vector4(X.Value, Y.Value, Z.Value, W.Value); set { X.Value = value.x; Y.Value = value.y; Z.Value = value.z; W.Value = value.w; } }
    public Vector4 Velocity { get => new Vector4(X.Velocity, Y.Velocity, Z.Velocity, W.Velocity); set { X.Velocity = value.x; Y.Velocity = value.y; Z.Velocity = value.z; W.Velocity = value.w; } }
    public Vector4 TrackDampingRatio(Vector4 target, float angularFrequency, float dampingRatio, float deltaTime)
        => new Vector4(X.TrackDampingRatio(target.x, angularFrequency, dampingRatio, deltaTime), Y.TrackDampingRatio(target.y, angularFrequency, dampingRatio, deltaTime), Z.TrackDampingRatio(target.z, angularFrequency, dampingRatio, deltaTime), W.TrackDampingRatio(target.w, angularFrequency, dampingRatio, deltaTime));
    public Vector4 TrackHalfLife(Vector4 target, float frequency, float halfLife, float deltaTime)
        => new Vector4(X.TrackHalfLife(target.x, frequency, halfLife, deltaTime), Y.TrackHalfLife(target.y, frequency, halfLife, deltaTime), Z.TrackHalfLife(target.z, frequency, halfLife, deltaTime), W.TrackHalfLife(target.w, frequency, halfLife, deltaTime));
    public Vector4 TrackExponential(Vector4 target, float halfLife, float deltaTime)
        => new Vector4(X.TrackExponential(target.x, halfLife, deltaTime), Y.TrackExponential(target.y, halfLife, deltaTime), Z.TrackExponential(target.z, halfLife, deltaTime), W.TrackExponential(target.w, halfLife, deltaTime));
}

/// <summary>A Vector4 spring on the quaternion's components, kept on the target's hemisphere and normalised.</summary>
public struct QuaternionSpring
{
    public Vector4Spring Components;
    public Quaternion Value
    {
        get { Vector4 v = Components.Value; return v.sqrMagnitude < 1e-12f ? Quaternion.identity : Norm(v); }
        set => Components.Value = new Vector4(value.x, value.y, value.z, value.w);
    }

    public Quaternion TrackDampingRatio(Quaternion target, float angularFrequency, float dampingRatio, float deltaTime)
        => Norm(Components.TrackDampingRatio(Prepare(target), angularFrequency, dampingRatio, deltaTime));
    public Quaternion TrackHalfLife(Quaternion target, float frequency, float halfLife, float deltaTime)
        => Norm(Components.TrackHalfLife(Prepare(target), frequency, halfLife, deltaTime));
    public Quaternion TrackExponential(Quaternion target, float halfLife, float deltaTime)
        => Norm(Components.TrackExponential(Prepare(target), halfLife, deltaTime));

    /// <summary>The target as a Vector4 on the current value's side (q and -q are the same rotation); an unset spring starts at the target.</summary>
    Vector4 Prepare(Quaternion target)
    {
        var t = new Vector4(target.x, target.y, target.z, target.w);
        Vector4 v = Components.Value;
        if (v.sqrMagnitude < 1e-12f) { Components.Value = t; return t; }
        return Vector4.Dot(v, t) < 0f ? -t : t;
    }
    static Quaternion Norm(Vector4 v) { float m = Mathf.Sqrt(v.sqrMagnitude); return m < 1e-12f ? Quaternion.identity : new Quaternion(v.x / m, v.y / m, v.z / m, v.w / m); }
}
