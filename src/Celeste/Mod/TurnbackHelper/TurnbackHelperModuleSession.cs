/*
 * Keeps the session's stack of saved room states, which the trigger pushes, pops, clears or
 * preserves. pop schedules the newest state's recall for the end of the current frame, then
 * removes it; an empty stack does nothing. preserve keeps a separate copy that can later replace
 * the live stack.
 */
using Celeste.Mod.TurnbackHelper.Triggers;
using Microsoft.Xna.Framework;
using Monocle;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;


namespace Celeste.Mod.TurnbackHelper;

public class TurnbackHelperModuleSession : EverestModuleSession {
    public List<TurnbackHelperRoomState> stateStack { get; set; } = new List<TurnbackHelperRoomState>();
    public List<TurnbackHelperRoomState> preservedStack { get; set; } = new List<TurnbackHelperRoomState>();
    public static bool popped = false;

    public void push(RoomStateTrigger trigger) {
        stateStack.Add(new TurnbackHelperRoomState(trigger.trackedEntities, trigger.savedPositions, TurnbackHelperModule.currRoom.Name));
    }
    public void pop() {
        if (stateStack.Count == 0) return;
        TurnbackHelperModule.currLevel.OnEndOfFrame += stateStack[stateStack.Count-1].recallState;
        stateStack.RemoveAt(stateStack.Count-1);
    }
    public void reset() {
        stateStack.Clear();
    }
    public void preserve(bool save) {
        if (save) {
            // ToList copies the list, so later pushes and pops leave the preserved copy unchanged,
            // though the state objects are shared.
            preservedStack = stateStack.ToList();
        } else
            stateStack = preservedStack.ToList();
    }
}
