using UnityEngine;

namespace AnimationOrTween
{
    public enum Trigger
    {
        /// <summary>
        /// Conditions that can start an animation or tween.
        /// </summary>
        OnClick,   // 클릭 
        OnHover,   // 호버
        OnPress,   // 누른상태
        OnHoverTrue,   // 마우스 커서가 들어가면 이벤트 발생
        OnHoverFalse,  // 마우스 커서가 나가면 이벤트 발생
        OnPressTrue,   // 누르면 이벤트 발생
        OnPressFalse,  // 눌렀다 떼면 이벤트 발생
        OnActivate,    // 체크, 해체
        OnActivateTrue,    // 체크하면 이벤트 발생
        OnActivateFalse,   // 체크해체하면 이벤트 발생
        OnDoubleClick, // 마우스 더블클릭
        OnSelect,  // 선택
        OnSelectTrue,  // 선택하면 이벤트 발생
        OnSelectFalse, // 선택해체하면 이벤트 발생
    }
    /// <summary>
    /// Reverse and Forward use -1 and 1 so the value can act as a sign; Toggle is 0.
    /// </summary>
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1, }

    //비활성된 오브젝트를 재생할 때의 활성화 조건
    public enum EnableCondition { DoNothing = 0, EnableThenPlay = 1, IgnoreDisabledState = 2, }

    //재생 방향에 따라 재생이 끝난 뒤 비활성화할지의 조건
    public enum DisableCondition  { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1, }
}
