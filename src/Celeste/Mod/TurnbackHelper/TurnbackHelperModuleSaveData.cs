/*
 * Empty save data type registered with Everest through SaveDataType.
 */
namespace Celeste.Mod.TurnbackHelper;

public class TurnbackHelperModuleSaveData : EverestModuleSaveData {
}
