using UnityEngine;

// The scene's language holder that the gift screen looks up.
public class LocalizationUniverse : MonoBehaviour
{
}
