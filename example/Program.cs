// Does the host's part, as the game with Everest would, and runs the mod's save and load triggers.
using System;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.TurnbackHelper;
using Microsoft.Xna.Framework;
using Monocle;

var module = new TurnbackHelperModule();
// Registered ahead of Load, so that a lookup made while the mod loads, such as
// Everest.Loader.TryGetDependency, can find it by name and version.
Everest.Modules.Add(new VivHelper.VivHelperModule());
Everest.Modules.Add(module);
// The host's part: the session is built from the module's own SessionType before Load, which
// Everest would otherwise do.
module._Session = (EverestModuleSession)Activator.CreateInstance(module.SessionType);
module.Load();

var level = new Level();
level.Session.LevelData = new LevelData { Name = "a-00" };
// Raises Everest.Events.Level.OnLoadLevel for the starting room, after Load had its chance to
// subscribe.
level.LoadLevel(Player.IntroTypes.Respawn);
var player = new Player { Position = new Vector2(8, 16) };
var crate = new Crate { Position = new Vector2(40, 16) };
level.Add(player);
level.Add(crate);

var save = (Trigger)level.LoadCustomEntity(new EntityData {
    Name = "TurnbackHelper/RoomStateTrigger",
    Values = { ["saveState"] = true, ["classNames"] = "Player,Crate" }
}, Vector2.Zero);
// With no values, EntityData.Bool gives false for any key, so this trigger is not a save one.
var load = (Trigger)level.LoadCustomEntity(new EntityData { Name = "TurnbackHelper/RoomStateTrigger" }, Vector2.Zero);

void Print(string when) =>
    Console.WriteLine($"{when}: room {level.Session.LevelData.Name}, player {player.Position}, crate {crate.Position}");

save.OnEnter(player);
save.OnLeave(player);
Print("After the save");
player.Position = new Vector2(200, 96);
crate.Position = new Vector2(240, 96);
Print("After the move");
load.OnEnter(player);
// Runs and clears whatever was queued on OnEndOfFrame, so work deferred to the frame's end shows
// in the next print.
level.AfterUpdate();
Print("After the load");

/// <summary>
/// A plain entity, named in classNames next to Player.
/// </summary>
class Crate : Entity {
}
