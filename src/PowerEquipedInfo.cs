using System.Collections.Generic;

// The dobble taken into battle and its equipped skills (powerup id -> slot, -1 for the dobble's own).
public class PowerEquipedInfo
{
    public string dobble = string.Empty;
    public Dictionary<int, int> powers = new Dictionary<int, int>();
    public bool isFirstDobble = true;
}
