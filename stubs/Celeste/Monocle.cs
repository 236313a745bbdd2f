// Stand-in for the Monocle engine: only the members the mod and its host's part call.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Monocle;

public class Entity {
    public Vector2 Position;

    public virtual void Awake(Scene scene) {
    }
}

public class Scene {
    public List<Entity> Entities { get; } = new List<Entity>();
    public event Action OnEndOfFrame;

    /// <summary>
    /// The end of a frame: runs the queued handlers once and clears them.
    /// </summary>
    public void AfterUpdate() {
        var handlers = OnEndOfFrame;
        OnEndOfFrame = null;
        handlers?.Invoke();
    }
}
