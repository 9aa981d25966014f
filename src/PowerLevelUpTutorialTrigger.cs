// Tutorial trigger: the footer is shown (data: whether an equipped power can level up).
public class PowerLevelUpTutorialTrigger
{
}
