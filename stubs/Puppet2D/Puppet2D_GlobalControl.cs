// Stand-in for the Puppet2D plugin: the global control on a 2D skeleton (only the flip flag the game sets).
using UnityEngine;

public class Puppet2D_GlobalControl : MonoBehaviour
{
    public bool flip;
}
