// Tutorial trigger: the footer is shown (data: whether the equipped dobble can level up).
public class DobbleLevelUpTutorialTrigger
{
}
