/*
 * Registers the mod with Everest and exposes its settings, session and save data through static
 * accessors cast from Everest's stored instances. Load subscribes getRoom to level loads and looks
 * up VivHelper's teleport functions; Unload removes the handler. The session reads currLevel and
 * currRoom when it pushes and pops room states.
 */
using System;
using Celeste.Mod.TurnbackHelper.Triggers;
namespace Celeste.Mod.TurnbackHelper;

public class TurnbackHelperModule : EverestModule {
    public static TurnbackHelperModule Instance { get; private set; }

    public static LevelData currRoom;
    public static Level currLevel;

    public override Type SettingsType => typeof(TurnbackHelperModuleSettings);
    public static TurnbackHelperModuleSettings Settings => (TurnbackHelperModuleSettings)Instance._Settings;

    public override Type SessionType => typeof(TurnbackHelperModuleSession);
    public static TurnbackHelperModuleSession Session => (TurnbackHelperModuleSession)Instance._Session;

    public override Type SaveDataType => typeof(TurnbackHelperModuleSaveData);
    public static TurnbackHelperModuleSaveData SaveData => (TurnbackHelperModuleSaveData)Instance._SaveData;

    public TurnbackHelperModule() {
        Instance = this;
        Logger.SetLogLevel(nameof(TurnbackHelperModule), LogLevel.Verbose);
    }

    public override void Load() {
        Everest.Events.Level.OnLoadLevel += getRoom;
        TurnbackHelperRoomState.Awake();
    }

    public override void Unload() {
        Everest.Events.Level.OnLoadLevel -= getRoom;
    }

    /// <summary>
    /// Runs on each level load, so currRoom names the room a newly pushed state is tagged with.
    /// </summary>
    public void getRoom(Level level, Player.IntroTypes playerIntro, bool isFromLoader) {
        currLevel = level;
        currRoom = level.Session.LevelData;

    }
}
