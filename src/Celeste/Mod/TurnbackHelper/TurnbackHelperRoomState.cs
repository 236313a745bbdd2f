using Celeste.Mod.TurnbackHelper.Triggers;
using Monocle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Microsoft.Xna.Framework;
using System.Text.Json.Serialization;
namespace Celeste.Mod.TurnbackHelper;

/// <summary>
/// One snapshot: tracked entities, their positions by matching index, and the room name.
/// </summary>
public class TurnbackHelperRoomState {
private static EverestModuleMetadata vivHelper = new EverestModuleMetadata { Name = "VivHelper", Version = new Version(1, 13, 3) };

    private static Assembly vivAssembly;
    private static Type teleportFunctions;

    public static JsonSerializerOptions options = new JsonSerializerOptions();
    private List<Entity> entityList;
    private List<Vector2> positionList;
    private string roomName;

    private Vector2 playerPos;
    public static void Awake()
    {
        // Only present when VivHelper at least this version is loaded; otherwise teleportFunctions
        // stays null.
        if (Everest.Loader.TryGetDependency(vivHelper, out var module))
        {
            vivAssembly = module.GetType().Assembly;
            teleportFunctions = vivAssembly.GetType("VivHelper.Module__Extensions__Etc.TeleporterFunctions");
        }
    }
    public TurnbackHelperRoomState(List<Entity> entities, List<Vector2> positions, string roomName) {
        // Shared static options, reset by every construction.
        options.MaxDepth = 128;
        options.ReferenceHandler = ReferenceHandler.Preserve;
        entityList = entities;
        positionList = positions;
        this.roomName = roomName;
    }
    public TurnbackHelperRoomState() : this(new List<Entity>(), new List<Vector2>(), "") {
    }
    
    public void recallState() {
        for (int i = 0; i<entityList.Count; i++) {
            // Matched by type name, so only an entity whose class is named Player moves the
            // player, through VivHelper's non-public PerfectTeleport; without VivHelper the player
            // only gets its saved position below.
            if (entityList[i].GetType().Name == "Player" && teleportFunctions != null) {
                MethodInfo perfectTeleport = teleportFunctions.GetMethod("PerfectTeleport", BindingFlags.Static | BindingFlags.NonPublic);
                // positionList[i] pairs with entityList[i]; both were built from the same list in
                // one pass.
                perfectTeleport.Invoke(null, new object[] { entityList[i], RoomStateTrigger.currScene, roomName, positionList[i], true,true,null,null,null,null });

            }
        }
        
        // Copied before the loop, since Add below changes the scene's entity list.
        var currEntities = RoomStateTrigger.currScene.Entities.ToList();
        var entityListInfo = entityList.Select(t => t.GetType()).ToList();
        // Saved entities still in the scene get their own position, so they are left out of type
        // matches.
        var currListInfo = currEntities.Select(t => entityList.Contains(t) ? null : t.GetType()).ToList();
        
        for (int i = 0; i<entityListInfo.Count; i++){
            // Each saved entry picks the saved entity itself if still in the scene, else the first
            // current entity of that type not yet given a position.
            var index = currEntities.IndexOf(entityList[i]);
            if (index == -1) index = currListInfo.IndexOf(entityListInfo[i]);
            if (index != -1){
                currListInfo[index] = null;
                currEntities[index].Position = positionList[i];
                Logger.Log(LogLevel.Info, "ugh", "Set " + currEntities[index].GetType().Name + "'s position to " + positionList[i].ToString());
            }
            else {
                // No entity of that type in the scene, so the saved instance itself is re-added at
                // its stored position.
                TurnbackHelperModule.currLevel.Add(entityList[i]);
                entityList[i].Position = positionList[i];
            }
        }

    }
}
