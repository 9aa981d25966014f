using System.Collections.Generic;
using UnityEngine;

// A set of sprites: set[name] is the sprite of that name, set[i] the i-th; null when the set has none.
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

    public Sprite this[int index]
    {
        get
        {
            return index >= 0 && index < _sprites.Count ? _sprites[index] : null;
        }
    }

    public bool TryGet(string name, out Sprite sprite)
    {
        sprite = this[name];
        return sprite != null;
    }
}
