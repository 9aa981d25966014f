using UnityEngine;

// Marks the CrossPromo plugin's Interstitial popup as adapted to the game's screens.
public class UICrossPromoInterstitialPopupAdapter : MonoBehaviour
{
}
