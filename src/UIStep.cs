using UnityEngine;
using UnityEngine.UI;

// The steps left in a step-by-step battle.
public class UIStep : MonoBehaviour
{
    [SerializeField]
    private Text txtStep;

    private GameStepCounter gameStepCounter;

    public void SetGameStepCounter(GameStepCounter counter)
    {
        gameStepCounter = counter;
    }

    private void Update()
    {
        if (gameStepCounter != null)
        {
            txtStep.text = gameStepCounter.leftStep.ToString();
        }
    }
}
