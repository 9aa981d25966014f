using UnityEngine;

// The AI going for a trick symbol that came on the shared card: after its usual time per card it shows that it robs it.
public class AiTrick
{
    private AIController _controller;
    private AiBattleInfo _battleInfo;
    private AiUpdateInfo _updateInfo;
    private Symbol_AiPVP_2 _trickSymbol;
    private float _robTimer = -1f;

    public void InitAiTrick(AIController controller, AiBattleInfo battleInfo, AiUpdateInfo updateInfo)
    {
        _controller = controller;
        _battleInfo = battleInfo;
        _updateInfo = updateInfo;
    }

    public void SetUpdateInfo(AiUpdateInfo updateInfo)
    {
        _updateInfo = updateInfo;
        if (updateInfo != null && updateInfo.isContainTrickSymbol && _robTimer < 0f)
        {
            _robTimer = _battleInfo.time_alpha;
        }
    }

    public void SetTrickSymbol(Symbol_AiPVP_2 trickSymbol)
    {
        _trickSymbol = trickSymbol;
    }

    public void UpdateAiTrick()
    {
        if (_robTimer < 0f)
        {
            return;
        }
        _robTimer -= Time.deltaTime;
        if (_robTimer <= 0f)
        {
            _robTimer = -1f;
            _controller.RobTrick();
        }
    }

    public void StopRobTrick()
    {
        _robTimer = -1f;
        _trickSymbol = null;
    }
}
