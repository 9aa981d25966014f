/*
 * Works out what a player gets after an arena duel: duel points, gold and experience, each chosen
 * by the result (Win, Lose or Draw) and by whether the player attacked or defended. Duel points
 * use an Elo-style formula. An expected score E = 1/(1+10^((defenderDP-attackerDP)/400)) is
 * subtracted from the actual score (1, 0 or 0.5) and scaled by a multiplier. Config overrides and
 * per-arena fixed amounts are applied on top of that. Gold comes from a per-level table in
 * PVPDataManager, and experience from ThresholdValuesConfig keys.
 */
using UnityEngine;


public static class PVPFomula
{
    /// <summary>
    /// 400 is the divisor in the expected-score exponent. 58 is the default multiplier, which the
    /// "duel_point_factor" config can replace.
    /// </summary>
    public const int PVP_REWARD_DUELPOINT_FACTOR = 400;
    public const int PVP_REWARD_DUELPOINT_CONST = 58;
    public const int PVP_REWARD_GOLD_FACTOR = 20;
    public const int PVP_REWARD_GOLD_CONST = 500;

    /// <summary>
    /// Gets the duel point.
    /// </summary>
    /// 
    /// <param name="attackerDP">
    /// Attacker duel points.
    /// </param>
    /// 
    /// <param name="defenderDP">
    /// Defender duel points.
    /// </param>
    /// 
    /// <param name="resultType">
    /// judge WIN, LOSE and DRAW.
    /// </param>
    /// 
    /// <param name="isAttacker">
    /// User is Attacker or Defender.
    /// true = Attacker.
    /// false = Defender
    /// </param>
    public static int GetArenaDuelPointReward(int attackerDP, int defenderDP, UIDialogDuelResult.EResult resultType, bool isAttacker = true)
    {
        var toggle = true;
        // The arena-one rule stays on unless the config sets this toggle to false.
        if (!GameConfig.TryGetValue("ToggleSpecialDuelPointForLoserInArenaOne", ref toggle))
            toggle = true;
        // An attacker who loses while their own duel points place them in arena 1 gets a flat
        // amount instead of the formula. With no config value this is -400/80 = -5, using integer
        // division.
        if (toggle && (resultType == UIDialogDuelResult.EResult.Lose && PVPDataManager.instance.GetArenaByDuelPoint(attackerDP) == 1 && isAttacker == true))
        {
            var loserReward = 0;
            if (!GameConfig.TryGetValue("DuelPointLoseForLoserInArenaOne", ref loserReward))
                loserReward = -PVP_REWARD_DUELPOINT_FACTOR / 80;
            return loserReward;
        }
        int PVPC = PVP_REWARD_DUELPOINT_FACTOR;
        int DPC = PVP_REWARD_DUELPOINT_CONST;
        int differenceCapping = 0;

        // The gap is capped by raising the lower side. With a cap of 100, attacker 1000 against
        // defender 1300 is treated as 1200 against 1300.
        if (!ThresholdValuesConfig.TryGetValue("duel_dp_delta_capping", out differenceCapping))
            differenceCapping = 100;
        if (attackerDP - defenderDP > differenceCapping)
            defenderDP = attackerDP - differenceCapping;
        else if(defenderDP-attackerDP > differenceCapping)
            attackerDP = defenderDP - differenceCapping;
        if (!GameConfig.TryGetValue("duel_point_factor", ref DPC))
            DPC = PVP_REWARD_DUELPOINT_CONST;
        int dpReward = 0;
        // Every branch uses the same formula. Ceil is used when the attacker is not below the
        // defender, and Floor when the attacker is below. Example with equal points and multiplier
        // 58: E = 0.5, so a Win gives ceil(29) = 29, a Lose gives -29 and a Draw gives 0.
        if (attackerDP >= defenderDP && resultType == UIDialogDuelResult.EResult.Win)
        {
            dpReward = (int)Mathf.Ceil(Mathf.Ceil((DPC) * (1f - (1 / (1f + Mathf.Pow(10f, ((float)(defenderDP - attackerDP) / PVPC)))))));
        }
        else if (attackerDP >= defenderDP && resultType == UIDialogDuelResult.EResult.Lose)
        {
            dpReward = (int)Mathf.Ceil(Mathf.Ceil((DPC) * (0f - (1 / (1f + Mathf.Pow(10f, ((float)(defenderDP - attackerDP) / PVPC)))))));
        }
        else if (attackerDP >= defenderDP && resultType==UIDialogDuelResult.EResult.Draw)
        {
            dpReward = (int)Mathf.Ceil(Mathf.Ceil((DPC) * (0.5f - (1 / (1f + Mathf.Pow(10f, ((float)(defenderDP - attackerDP) / PVPC)))))));
        }
        else if (attackerDP < defenderDP && resultType == UIDialogDuelResult.EResult.Win)
        {
            // Example at 1200 against 1300 after capping: 10^0.25 ≈ 1.778, so E ≈ 0.360. A Win
            // gives floor(58*0.640) = floor(37.12) = 37, and a Lose gives floor(-20.88) = -21.
            dpReward = (int)Mathf.Floor(Mathf.Floor((DPC)*(1f-(1/(1f+Mathf.Pow(10f,((float)(defenderDP-attackerDP)/PVPC)))))));
        }
        else if (attackerDP < defenderDP && resultType == UIDialogDuelResult.EResult.Lose)
        {
            dpReward = (int)Mathf.Floor(Mathf.Floor((DPC)*(0f-(1/(1f+Mathf.Pow(10f,((float)(defenderDP-attackerDP)/PVPC)))))));
        }
        else if (attackerDP < defenderDP && resultType == UIDialogDuelResult.EResult.Draw)
        {
            dpReward = (int)Mathf.Floor(Mathf.Floor((DPC)*(0.5f-(1/(1f+Mathf.Pow(10f,((float)(defenderDP-attackerDP)/PVPC)))))));
        }


        // For a defender, a Win or a Lose replaces the formula value with a fixed per-arena
        // amount. A Draw keeps the formula value.
        if (!isAttacker)
        {
            if (resultType == UIDialogDuelResult.EResult.Lose)
            {
                // The arena level comes from attackerDP as adjusted by the capping above. It
                // indexes capArray as level-1, so it must lie between 1 and 6. Each slot starts at
                // its default and may be replaced by that arena's config key.
                var level = PVPDataManager.instance.GetArenaByDuelPoint(attackerDP);
                int[] capArray = new int[6] { 3, 4, 5, 5, 5, 5 };
                GameConfig.TryGetValue("defender_trophy_loss_cap_arena_1", ref capArray[0]);
                GameConfig.TryGetValue("defender_trophy_loss_cap_arena_2", ref capArray[1]);
                GameConfig.TryGetValue("defender_trophy_loss_cap_arena_3", ref capArray[2]);
                GameConfig.TryGetValue("defender_trophy_loss_cap_arena_4", ref capArray[3]);
                GameConfig.TryGetValue("defender_trophy_loss_cap_arena_5", ref capArray[4]);
                GameConfig.TryGetValue("defender_trophy_loss_cap_arena_6", ref capArray[5]);
                // Example: a defender who loses at level 2 with no config gets -4.
                dpReward = -capArray[level - 1];
            }
            else if (resultType == UIDialogDuelResult.EResult.Win)
            {
                var level = PVPDataManager.instance.GetArenaByDuelPoint(attackerDP);
                int[] capArray = new int[6] { 5, 6, 7, 7, 7, 7 };
                GameConfig.TryGetValue("defender_trophy_win_cap_arena_1", ref capArray[0]);
                GameConfig.TryGetValue("defender_trophy_win_cap_arena_2", ref capArray[1]);
                GameConfig.TryGetValue("defender_trophy_win_cap_arena_3", ref capArray[2]);
                GameConfig.TryGetValue("defender_trophy_win_cap_arena_4", ref capArray[3]);
                GameConfig.TryGetValue("defender_trophy_win_cap_arena_5", ref capArray[4]);
                GameConfig.TryGetValue("defender_trophy_win_cap_arena_6", ref capArray[5]);
                // The default win amounts are 5, 6 and 7 for arenas 1 to 3, and 7 after that.
                // Level 1 gives 5.
                dpReward = capArray[level - 1];
            }
        } 

        return dpReward;
    }
    public static int GetArenaGoldReward(int level, UIDialogDuelResult.EResult resultType, bool isAttacker = true)
    {
        float gold = 0.0f;
        PVPDataManager.DuelGoldReward rewards;
        // A level missing from the table leaves gold at 0. A Draw pays the same as a Win for the
        // same side. The int cast truncates the float toward zero.
        if (PVPDataManager.instance.PvpGoldRewards.TryGetValue(level, out rewards))
        {
            if (isAttacker)
            {
                if (resultType == UIDialogDuelResult.EResult.Win)
                    gold = rewards.attackerWinGet;
                else if (resultType == UIDialogDuelResult.EResult.Lose)
                    gold = rewards.attackerloseGet;
                else if (resultType == UIDialogDuelResult.EResult.Draw)
                    gold = rewards.attackerWinGet;
            }
            else
            {
                if (resultType == UIDialogDuelResult.EResult.Win)
                    gold = rewards.defenderWinGet;
                else if (resultType == UIDialogDuelResult.EResult.Lose)
                    gold = rewards.defenderloseGet;
                else if (resultType == UIDialogDuelResult.EResult.Draw)
                    gold = rewards.defenderWinGet;
            }

        }
        return (int)gold;
    }

    public static int GetArenaEXPReward(UIDialogDuelResult.EResult resultType, bool isAttacker = true)
    {
        // Stays 0 for any result type outside the three cases. Otherwise it holds whatever the
        // config lookup writes to its out parameter.
        var expReward = 0;
        if (isAttacker)
        {

            switch (resultType)
            {
                case UIDialogDuelResult.EResult.Win:
                    ThresholdValuesConfig.TryGetValue("duel_xp_attacker_win", out expReward);
                    break;
                case UIDialogDuelResult.EResult.Lose:
                    ThresholdValuesConfig.TryGetValue("duel_xp_attacker_lose", out expReward);
                    break;
                case UIDialogDuelResult.EResult.Draw:
                    ThresholdValuesConfig.TryGetValue("duel_xp_attacker_draw", out expReward);
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (resultType)
            {
                case UIDialogDuelResult.EResult.Win:
                    ThresholdValuesConfig.TryGetValue("duel_xp_defender_win", out expReward);
                    break;
                case UIDialogDuelResult.EResult.Lose:
                    ThresholdValuesConfig.TryGetValue("duel_xp_defender_lose", out expReward);
                    break;
                case UIDialogDuelResult.EResult.Draw:
                    ThresholdValuesConfig.TryGetValue("duel_xp_defender_draw", out expReward);
                    break;
                default:
                    break;
            }
        }

        return expReward;
    }
}
