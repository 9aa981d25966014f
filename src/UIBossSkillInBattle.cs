/*
 * Drives the boss trick cooldown bar from the trick manager's state each frame, and blinks the bar
 * when a trick is cast. The cast handler is subscribed in Awake and removed in OnDestroy, which
 * keeps the singleton from calling a destroyed component. The fill's width shrinks from full to
 * empty as the charge runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIBossSkillInBattle : MonoBehaviour
{
    [SerializeField]
    Image           fillImage;
    [SerializeField]
    Text            timerNameText;
    [SerializeField]
    GameObject      coolDownBar;
    [SerializeField]
    Image           effectImage;

    /// <summary>
    /// Width in UI units of a full bar; the fill's height is left as laid out.
    /// </summary>
    const float maxWidth = 127.0f;
    float _flashInterval = 0.2f;

    // Use this for initialization
    void Awake()
    {
        BattleManager.Instance.trickManager.onCastTrick += OnTrickCast;
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // While the trick is running, the bar is left exactly as the last frame or the blink set
        // it.
        if(BattleManager.Instance.trickManager.trickState.Equals(TrickManager.ETrickSystemState.RUNING))
        {
        }
        else if (BattleManager.Instance.trickManager.trickState.Equals(TrickManager.ETrickSystemState.CHARGING))
        {
            coolDownBar.SetActive(true);
            // Fraction of the charge still left, for example runingTime 1 and trickAniTime 4 give
            // 0.75 and a width of 95.25.
            float perc = 1.0f - BattleManager.Instance.trickManager.runingTime / BattleManager.Instance.trickManager.trickAniTime;
            perc = Mathf.Clamp(perc, 0.0f, 1.0f);
            float height = fillImage.rectTransform.sizeDelta.y;
            float newWidth = perc * maxWidth;
            fillImage.rectTransform.sizeDelta = new Vector2(newWidth, height);
        }
        else
        {
            // Any state other than running or charging hides both the timer text and the bar.
            timerNameText.gameObject.SetActive(false);
            coolDownBar.SetActive(false);
        }

        // The effect image is hidden in every state except stopped, where it is left as it is.
        if (BattleManager.Instance.trickManager.trickState.Equals(TrickManager.ETrickSystemState.STOPPED))
        {
            
        }
        else
        {
            effectImage.gameObject.SetActive(false);
        }        
    }

    void OnDestroy()
    {
        BattleManager.Instance.trickManager.onCastTrick -= OnTrickCast;
    }

    void OnTrickCast()
    {
        StartCoroutine(Blink());
    }

    /// <summary>
    /// The fill fades out and back in over two intervals, 0.4 seconds at the default, and the bar
    /// is then emptied and hidden.
    /// </summary>
    IEnumerator Blink()
    {
        fillImage.CrossFadeAlpha(0.0f, _flashInterval, false);
        yield return new WaitForSeconds(_flashInterval);
        fillImage.CrossFadeAlpha(1.0f, _flashInterval, false);
        yield return new WaitForSeconds(_flashInterval);
        fillImage.rectTransform.sizeDelta = new Vector2(0.0f, fillImage.rectTransform.sizeDelta.y);
        this.timerNameText.gameObject.SetActive(false);
        coolDownBar.SetActive(false);
    }

    void OnDisable()
    {
        // The charged particle effect is stopped and its live particles cleared, so it doesn't
        // stay on screen after this bar is disabled.
        if (BattleManager.Instance.trickManager.uiDobbleInBattle.singgleSkillFullyChargedVFX != null)
        {
            BattleManager.Instance.trickManager.uiDobbleInBattle.singgleSkillFullyChargedVFX.Stop (true);
            BattleManager.Instance.trickManager.uiDobbleInBattle.singgleSkillFullyChargedVFX.Clear();
        }
    }
}
