using UnityEngine;

//Lorvelin's place in the battle UI (UIManagerForBattle holds it; nothing drives it yet)
public class UILorvelinInBattle : MonoBehaviour
{
}
