/*
 * Tests for the room state trigger. Each test builds a fresh module with a new session, which is
 * created through reflection from the module's session type. It then loads room a-00 and adds a
 * player at (1, 2) and a box at (3, 4). Triggers are built from entity data that names Player and
 * Box and are walked through by entering and then leaving. Saving triggers push snapshots onto the
 * session's state stack, and loading triggers pop them. The restored positions appear only after
 * the level's AfterUpdate.
 */
using System;
using System.Linq;
using System.Reflection;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.TurnbackHelper;
using Celeste.Mod.TurnbackHelper.Triggers;
using Microsoft.Xna.Framework;
using Monocle;
using VivHelper;
using Xunit;

namespace TurnbackHelper.Tests;

public class Box : Entity {
}

/// <summary>
/// Drives the mod as the host does: modules loaded, a room loaded, triggers created from entity data.
/// </summary>
public class RoomStateTriggerTests : IDisposable {
    private readonly TurnbackHelperModule module = new TurnbackHelperModule();
    private readonly Level level = new Level();
    private readonly Player player = new Player { Position = new Vector2(1, 2) };
    private readonly Box box = new Box { Position = new Vector2(3, 4) };

    private static TurnbackHelperModuleSession Session => TurnbackHelperModule.Session;

    public RoomStateTriggerTests() {
        // Clearing the module list keeps modules registered by an earlier test out of this one.
        Everest.Modules.Clear();
        Everest.Modules.Add(new VivHelperModule());
        Everest.Modules.Add(module);
        module._Session = (EverestModuleSession)Activator.CreateInstance(module.SessionType);
        module.Load();
        // The field is static, so without this reset its value would carry over from the previous
        // test.
        TurnbackHelperModuleSession.popped = false;
        LoadRoom(level, "a-00");
        level.Add(player);
        level.Add(box);
    }

    /// <summary>
    /// Unloading detaches the module's room-load tracking, so later tests do not update this test's
    /// level.
    /// </summary>
    public void Dispose() => module.Unload();

    private static void LoadRoom(Level into, string name) {
        into.Session.LevelData = new LevelData { Name = name };
        into.LoadLevel(Player.IntroTypes.Transition);
    }

    /// <summary>
    /// The option names an extra boolean key that is set to true, such as resetState or
    /// preserveStates. An empty flag is the default.
    /// </summary>
    private RoomStateTrigger Trigger(bool saveState = false, string option = null, string flag = "") {
        var data = new EntityData {
            Name = "TurnbackHelper/RoomStateTrigger",
            Values = { ["saveState"] = saveState, ["classNames"] = "Player,Box", ["flag"] = flag }
        };
        if (option != null) data.Values[option] = true;
        return (RoomStateTrigger)level.LoadCustomEntity(data, Vector2.Zero);
    }

    private void Walk(RoomStateTrigger trigger) {
        trigger.OnEnter(player);
        trigger.OnLeave(player);
    }

    [Fact]
    public void UnloadStopsRoomTracking() {
        module.Unload();
        LoadRoom(new Level(), "b-00");
        // After unloading, loading b-00 into a new level leaves currLevel pointing at the
        // constructor's level.
        Assert.Same(level, TurnbackHelperModule.currLevel);
    }

    [Fact]
    public void RoomLoadTracksLevelAndRoom() {
        var other = new Level();
        LoadRoom(other, "b-00");
        Assert.Same(other, TurnbackHelperModule.currLevel);
        Assert.Equal("b-00", TurnbackHelperModule.currRoom.Name);
    }

    [Fact]
    public void SaveSnapshotsNamedEntities() {
        var save = Trigger(true);
        Walk(save);
        Assert.Single(Session.stateStack);
        // Tracked entities follow the order given in classNames, so Player comes before Box.
        Assert.Equal(new Entity[] { player, box }, save.trackedEntities);
        Assert.Equal(new[] { new Vector2(1, 2), new Vector2(3, 4) }, save.savedPositions);
    }

    [Fact]
    public void LoadRestoresAtEndOfFrameAndTeleportsToSavedRoom() {
        Walk(Trigger(true));
        player.Position = box.Position = new Vector2(50, 50);
        LoadRoom(level, "b-00");
        Walk(Trigger());
        // The stack is already popped here, but the box keeps (50, 50) until AfterUpdate runs the
        // restore.
        Assert.Empty(Session.stateStack);
        Assert.Equal(new Vector2(50, 50), box.Position);
        level.AfterUpdate();
        Assert.Equal(new Vector2(1, 2), player.Position);
        Assert.Equal(new Vector2(3, 4), box.Position);
        Assert.Equal("a-00", level.Session.LevelData.Name);
        Assert.Equal("a-00", TurnbackHelperModule.currRoom.Name);
    }

    [Fact]
    public void LoadGivesEachEntityOfOneTypeItsOwnPosition() {
        level.Add(new Box { Position = new Vector2(5, 6) });
        Walk(Trigger(true));
        // Two saved boxes are removed and two new ones are added. The new boxes receive (3, 4) and
        // (5, 6) in the order the boxes were saved.
        level.Entities.RemoveAll(e => e is Box);
        var reloaded = new[] { new Box(), new Box() };
        level.Add(reloaded[0]);
        level.Add(reloaded[1]);
        Walk(Trigger());
        level.AfterUpdate();
        Assert.Equal(new[] { new Vector2(3, 4), new Vector2(5, 6) }, reloaded.Select(b => b.Position));
    }

    [Fact]
    public void LoadKeepsSavedEntityStillInLevelOutOfTypeMatches() {
        var kept = new Box { Position = new Vector2(5, 6) };
        level.Add(kept);
        Walk(Trigger(true));
        level.Entities.Remove(box);
        var reloaded = new Box();
        level.Add(reloaded);
        // The kept box is still in the level, so it gets back its own (5, 6) and is left out of
        // type matching. The only new box therefore receives the removed box's (3, 4).
        kept.Position = reloaded.Position = new Vector2(9, 9);
        Walk(Trigger());
        level.AfterUpdate();
        Assert.Equal(new[] { new Vector2(5, 6), new Vector2(3, 4) }, new[] { kept.Position, reloaded.Position });
    }

    [Fact]
    public void LoadWithoutVivHelperRestoresPlayerInPlace() {
        // Nulling the static teleportFunctions field makes the load skip teleporting, yet the
        // player still gets back (1, 2).
        typeof(TurnbackHelperRoomState).GetField("teleportFunctions", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Walk(Trigger(true));
        player.Position = new Vector2(50, 50);
        Walk(Trigger());
        level.AfterUpdate();
        Assert.Equal(new Vector2(1, 2), player.Position);
    }

    [Fact]
    public void LoadAddsBackSavedEntityGoneFromLevel() {
        Walk(Trigger(true));
        level.Entities.Remove(box);
        box.Position = new Vector2(50, 50);
        Walk(Trigger());
        level.AfterUpdate();
        // A saved entity that has left the level is added back to it and moved to its saved
        // position.
        Assert.Contains(box, level.Entities);
        Assert.Equal(new Vector2(3, 4), box.Position);
    }

    [Fact]
    public void LoadOnEmptyStackDoesNothing() {
        Walk(Trigger());
        level.AfterUpdate();
        Assert.Equal(new Vector2(1, 2), player.Position);
    }

    [Fact]
    public void ResetClearsStack() {
        var save = Trigger(true);
        Walk(save);
        // Walking the same save trigger twice pushes two snapshots, and the reset trigger removes
        // both.
        Walk(save);
        Walk(Trigger(option: "resetState"));
        Assert.Empty(Session.stateStack);
    }

    [Fact]
    public void PreserveRestoresKeptCopy() {
        var save = Trigger(true);
        Walk(save);
        var kept = Session.stateStack[0];
        Walk(Trigger(true, "preserveStates"));
        Walk(save);
        Walk(Trigger());
        Walk(Trigger());
        Walk(Trigger(option: "preserveStates"));
        // After the extra save and the two plain loads, the preserving load leaves a stack that
        // holds only the first snapshot.
        Assert.Equal(new[] { kept }, Session.stateStack);
    }

    [Fact]
    public void FlaggedSaveWaitsWhileFlagSetAndAfterLoadUntilLeavingSave() {
        var flagged = Trigger(true, flag: "done");
        level.Session.SetFlag("done");
        // The save is skipped while its flag is set.
        Walk(flagged);
        Assert.Empty(Session.stateStack);
        level.Session.SetFlag("done", false);
        Walk(Trigger());
        // After a load, entering the flagged save records nothing until the player has left it
        // once.
        flagged.OnEnter(player);
        Assert.Empty(Session.stateStack);
        flagged.OnLeave(player);
        flagged.OnEnter(player);
        Assert.Single(Session.stateStack);
        Walk(Trigger(option: "resetState"));
        // After the reset, a plain save pushes exactly one snapshot.
        Walk(Trigger(true));
        Assert.Single(Session.stateStack);
    }
}
