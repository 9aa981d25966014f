using UnityEngine;

// Marks the CrossPromo plugin's GameDetails popup as adapted to the game's screens.
public class UICrossPromoGameDetailsPopupAdapter : MonoBehaviour
{
}
