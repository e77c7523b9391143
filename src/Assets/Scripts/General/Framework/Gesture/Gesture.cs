using UnityEngine;

public delegate void GestureReleaseHandler();

// One finger's drag, from press to release
public interface Gesture
{
    event GestureReleaseHandler GestureRelease;
    Vector2 Position { get; }
    Vector2 OriginalPosition { get; }
    Vector2 DeltaPosition { get; }
    Vector2 Offset { get; }
    float Duration { get; }
    void Consume();
}
