/*
 * Declares enums for a play direction, whether to disable an object after playing forward or in
 * reverse, whether to enable it before playing, and which input events start play; Direction and
 * DisableCondition share signs: -1 reverse, 1 forward.
 */
using UnityEngine;

namespace AnimationOrTween {
    public enum Direction {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
    public enum DisableCondition {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
    public enum EnableCondition {
        DoNothing = 0,
        EnableThenPlay = 1,
    }
    public enum Trigger {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }
}
