/*
 * Acts when the player enters a trigger, in one of four modes checked in order: preserve, reset,
 * save, or otherwise load. Saving captures the scene entities whose short class names are listed,
 * plus their positions, and pushes them onto the session's stack. Loading pops the newest state,
 * which is applied at end of frame. The static popped flag, shared with the session, blocks
 * flagged saves after a load until the player leaves a save trigger.
 */
using Monocle;
using Celeste.Mod.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Celeste.Mod.TurnbackHelper;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.TurnbackHelper.Triggers;

[CustomEntity("TurnbackHelper/RoomStateTrigger")]
public class RoomStateTrigger : Trigger {
    /// <summary>
    /// Static, so the scene of the last awoken trigger is shared by all triggers and by the
    /// recalled states.
    /// </summary>
    public static Scene currScene;
    /// <summary>
    /// Parallel lists filled on save: position i belongs to entity i.
    /// </summary>
    public List<Entity> trackedEntities { get; set; } = new List<Entity> { };
    public List<Vector2> savedPositions { get; set; } = new List<Vector2> { };
    public bool saveState;
    public List<string> classNames;
    public bool resetState;
    public bool preserveStates;
    public string flag;
    public RoomStateTrigger(EntityData data, Vector2 offset) : base(data, offset) {
        saveState = data.Bool("saveState", false);
        resetState = data.Bool("resetState", false);
        preserveStates = data.Bool("preserveStates", false);
        // Split on commas, trimming spaces, so "A, B" yields "A" and "B".
        classNames = data.Attr("classNames", "").Split(",", StringSplitOptions.TrimEntries).ToList();
        flag = data.Attr("flag", "");
        Logger.Log(LogLevel.Info, "RoomStateTrigger", flag);
        Logger.Log("TurnBackHelper", saveState.ToString());
    }
    public override void Awake(Scene scene) {
        base.Awake(scene);
        currScene = scene;
    }
    public override void OnEnter(Player player) {
        base.OnEnter(player);
        if (preserveStates) {
            Logger.Log(LogLevel.Info, "RoomStateTrigger", "Preserved Stack!!");
            // True copies the live stack aside; false replaces the live stack with a copy of the
            // preserved one.
            TurnbackHelperModule.Session.preserve(saveState);
        }
        else if (resetState) {
            TurnbackHelperModuleSession.popped = true;
            Logger.Log(LogLevel.Info, "RoomStateTrigger", "Cleared state stack!");
            TurnbackHelperModule.Session.reset();
        }
        else if (saveState) {
            bool flagAlreadyGot = (currScene as Level).Session.GetFlag(flag);
            // A non-empty flag skips the save once that session flag is set or after a load; an
            // empty flag never skips it.
            if ((flagAlreadyGot || TurnbackHelperModuleSession.popped) && !string.IsNullOrEmpty(flag)) return;
            Logger.Log(LogLevel.Info, "RoomStateTrigger", "Saved room state!");
            trackedEntities = currScene.Entities.Where(e => classNames.Contains(e.GetType().Name)).ToList();
            savedPositions = trackedEntities.Select(e => e.Position).ToList();

            TurnbackHelperModule.Session.push(this);
        }
        else {
            TurnbackHelperModuleSession.popped = true;
            Logger.Log(LogLevel.Info, "RoomStateTrigger", "Loaded room state!");
            TurnbackHelperModule.Session.pop();
        }

    }
    public override void OnStay(Player player) {
        base.OnStay(player);
    }
    public override void OnLeave(Player player) {
        // Only leaving a save trigger clears popped, re-enabling flagged saves.
        if (saveState) {
            TurnbackHelperModuleSession.popped = false;
        }
        base.OnLeave(player);
    }
}
