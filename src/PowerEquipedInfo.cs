using System.Collections.Generic;

// The dobble taken into battle and its equipped powers (power id -> slot).
public class PowerEquipedInfo
{
    public string dobble = string.Empty;
    public Dictionary<string, int> powers = new Dictionary<string, int>();
    public bool isFirstDobble = true;
}
