//the AI opponent's dobble in the battle
public class UIAiDobbleCharacterInBattle : UIDobbleCharacterInBattle
{
    public void ShowDialog(EAIDialogAction action)
    {
        ShowTextDialog(LocalizationManager.Get("LOC_AI_DIALOG_" + action.ToString().ToUpper()), true);
    }

    public void JumpIn()
    {
        PlayAnimation("JumpIn");
    }
}
