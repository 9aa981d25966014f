using UnityEngine;

// The AI's use of its dobble's skill: once the skill waits, it waits its delay, then uses it when its card
// has at least as many unmatched symbols as the opponent's player had when using it (dobbleAIPara).
public class AiPower
{
    private AIController _controller;
    private AiBattleInfo _battleInfo;
    private AiUpdateInfo _updateInfo;
    private float _waitTimer = -1f;

    public void InitAiPower(AIController controller, AiBattleInfo battleInfo, AiUpdateInfo updateInfo)
    {
        _controller = controller;
        _battleInfo = battleInfo;
        _updateInfo = updateInfo;
        _waitTimer = -1f;
    }

    public void SetUpdateInfo(AiUpdateInfo updateInfo)
    {
        _updateInfo = updateInfo;
    }

    public void UpdateAiPowerAction(bool enable)
    {
        if (_controller == null || !enable || !_controller.IsPowerTimeUnderLimit())
        {
            _waitTimer = -1f;
            return;
        }
        if (_waitTimer < 0f)
        {
            _waitTimer = _battleInfo.dobble_skill_wait_time;
        }
        _waitTimer = Mathf.Max(0f, _waitTimer - Time.deltaTime);
        if (_waitTimer > 0f || _updateInfo == null || _updateInfo.oppoCardData == null)
        {
            return;
        }
        if (_updateInfo.oppoCardData.a - _updateInfo.oppoCardData.c < _battleInfo.dobbleAIPara)
        {
            return;
        }
        _waitTimer = -1f;
        _controller.ExcuteAction(EAiAction.dobble_skill);
    }

    public void DestroyAiPower()
    {
        _controller = null;
        _updateInfo = null;
    }
}
