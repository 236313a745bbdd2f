// Stand-in for the game Celeste: only the members the mod and its host's part call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Celeste.Mod;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste;

public class Level : Scene {
    public Session Session { get; } = new Session();

    /// <summary>
    /// This stub adds and awakens the entity at once, whereas Monocle's Scene.Add queues it until
    /// the entity list next updates.
    /// </summary>
    public void Add(Entity entity) {
        Entities.Add(entity);
        entity.Awake(this);
    }

    /// <summary>
    /// Loads the room in Session.LevelData, telling every module listening.
    /// </summary>
    public void LoadLevel(Player.IntroTypes playerIntro, bool isFromLoader = false) {
        // This stub only raises the event; the game's LoadLevel also builds the room and its
        // entities.
        Everest.Events.Level.LoadLevel(this, playerIntro, isFromLoader);
    }

    /// <summary>
    /// Creates the loaded module's class whose CustomEntity id is the data's name, and adds it.
    /// </summary>
    public Entity LoadCustomEntity(EntityData data, Vector2 offset) {
        var type = Everest.Modules.SelectMany(m => m.GetType().Assembly.GetTypes())
            .First(t => t.GetCustomAttribute<CustomEntityAttribute>()?.IDs.Contains(data.Name) == true);
        var entity = (Entity)Activator.CreateInstance(type, data, offset);
        Add(entity);
        return entity;
    }
}

public class Session {
    private readonly HashSet<string> flags = new HashSet<string>();
    public LevelData LevelData;

    public bool GetFlag(string flag) => flags.Contains(flag);

    public void SetFlag(string flag, bool setTo = true) {
        if (setTo) flags.Add(flag);
        else flags.Remove(flag);
    }
}

public class LevelData {
    public string Name;
}

public class EntityData {
    public string Name;
    public Vector2 Position;
    public Dictionary<string, object> Values = new Dictionary<string, object>();

    public bool Bool(string key, bool defaultValue = false) =>
        Values.TryGetValue(key, out var value) ? Convert.ToBoolean(value) : defaultValue;

    public string Attr(string key, string defaultValue = "") =>
        Values.TryGetValue(key, out var value) ? value.ToString() : defaultValue;
}

public class Trigger : Entity {
    public Trigger(EntityData data, Vector2 offset) {
        Position = data.Position + offset;
    }

    public virtual void OnEnter(Player player) {
    }

    public virtual void OnStay(Player player) {
    }

    public virtual void OnLeave(Player player) {
    }
}

public class Player : Entity {
    public enum IntroTypes { Transition, Respawn, Teleport }
}
