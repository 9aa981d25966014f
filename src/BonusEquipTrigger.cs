// Tutorial trigger: the arena page is shown (data: the player's best duel point).
public class BonusEquipTrigger
{
}
