using UnityEngine.UI;

// A text label of a prefab whose words are the player's language's (the code sets them through text).
public class LocalText : Text
{
}
