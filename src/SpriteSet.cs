using System.Collections.Generic;
using UnityEngine;

// A named set of sprites; set[name] is the sprite of that name, or null.
public class SpriteSet : ScriptableObject
{
    [SerializeField] private List<Sprite> _sprites = new List<Sprite>();

    public Sprite this[string name]
    {
        get
        {
            return _sprites.Find(s => s != null && s.name == name);
        }
    }
}
