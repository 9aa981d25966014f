using UnityEngine;

// Marks the CrossPromo plugin's MoreGames popup as adapted to the game's screens.
public class UICrossPromoMoreGamesPopupAdapter : MonoBehaviour
{
}
