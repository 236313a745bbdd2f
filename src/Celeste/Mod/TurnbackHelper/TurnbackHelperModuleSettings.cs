/*
 * Empty settings type registered with Everest through SettingsType.
 */
namespace Celeste.Mod.TurnbackHelper;

public class TurnbackHelperModuleSettings : EverestModuleSettings {
}
