/*
 * Shows a level's description string in its text label; Awake also loads a rope sprite set from
 * Resources.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlLevelDesc : MonoBehaviour {

	
	private readonly string ROPE_SPRITE_SET = "LevelRopeSpriteSet";
	
	[SerializeField] private Text _txtDesc;

	private SpriteSet _RopeSpriteSet;

	void Awake()
	{
		_RopeSpriteSet = Resources.Load<SpriteSet> (ROPE_SPRITE_SET);
	}
	
	public void InitDesc(string strDesc)
	{
		_txtDesc.text = strDesc;
	}
}
