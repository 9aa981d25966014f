/*
 * Holds the placement values that lay out the battle screen. These are Vector3 positions and
 * scales, Vector2 rect sizes and flip flags for the public pile, the player and opponent cards,
 * the dobble and skill containers, trick collectors, the AI charge bar, the clock and the buttons.
 * Each BattleData creates one by default.
 */
using UnityEngine;

public class BattleUiData
{
        public Vector3 publicCard_LocPos;
        public Vector3 publicCard_LocScale;

        public Vector3 publicCardBg_LocPos;
        public Vector2 publicCardBg_LocRect;
        /// <summary>
        /// Controls whether the background behind the public pile card is shown at all.
        /// </summary>
        public bool isShowPublicPileCardBg;

        public Vector3 myCard_LocPos;
        public Vector3 myCard_LocScale;

        public Vector3 myCardBg_LocPos;
        public Vector2 myCardBg_LocRect;

        public Vector3 myClassicDust_LocPos;

        public Vector3 oppoCard_LocPos;
        public Vector3 oppoCard_LocScale;

        public Vector3 oppoCardBg_LocPos;
        public Vector2 oppoCardBg_LocRect;

        public Vector3 myDobbleContainer_LocPos;
        public Vector3 myDobbleRoot_LocScale;
        /// <summary>
        /// The player's dobble starts flipped by default, while the opponent's flag below defaults
        /// to false.
        /// </summary>
        public bool isMyDobbleFlip = true;

        public Vector3 oppoDobbleContainer_LocPos;
        public Vector3 oppoDobbleRoot_LocScale;
        public bool isOppoDobbleFlip;

        public Vector3 mySkillContainer_LocPos;
        public Vector3 myActiveSkill_LocPos;
        public Vector3 myPassiveSkil_1_LocPos;
        public Vector3 myPassiveSkil_2_LocPos;

        public Vector3 oppoSkillContainer_LocPos;
        public Vector3 oppoActiveSkill_LocPos;
        public Vector3 oppoPassiveSkil_1_LocPos;
        public Vector3 oppoPassiveSkil_2_LocPos;

        public Vector3 myTrickCollect_LocPos;
        public Vector3 oppoTrickCollect_LocPos;

        public bool isAiPVPPanelFlip;


        /// <summary>
        /// A plain integer selector rather than a vector. Its meaning depends on whatever code
        /// reads it.
        /// </summary>
        public int backgroundConfig;

        /// <summary>
        /// The only part with a rotation value as well as a position and a scale.
        /// </summary>
        public Vector3 aiChargeBar_LocPos;
        public Vector3 aiChargeBar_LocRotate;
        public Vector3 aiChargeBar_LocScale;

        public Vector3 aiChargeBarBg_LocPos;
        public Vector2 aiChargeBarBg_LocRect;

        public Vector3 clock_LocPos;
        public Vector3 clock_LocScale;

        public Vector3 refreshBtn_LocPos;
        public Vector2 refreshBtn_LocRect;

        public Vector3 pauseBtn_LocPos;

        /// <summary>
        /// These two are Vector2 values, unlike the other positions, so they carry no z component.
        /// </summary>
        public Vector2 myTimeBonus_LocPos;
        public Vector2 oppoTimeBonus_LocPos;
}
