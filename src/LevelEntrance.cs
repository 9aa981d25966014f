/*
 * Represents one level button on a level-select screen. init stores the battle data, shows the
 * level's name and resets the button to unlocked with a score of 0. The locked and score setters
 * swap and fill the labels, and a click forwards the battle data through onEntranceClick only
 * while the button is unlocked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelEntrance : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	[SerializeField] private Text levelTitle;
	[SerializeField] private Text levelScore;
	[SerializeField] private Text levelLock;

	private bool _locked;
	public bool locked
	{
		get{ return _locked; }
		set{ 
			_locked = value;
			// The lock label and the score label are toggled opposite each other, so only one of
			// them shows.
			levelLock.gameObject.SetActive (_locked);
			levelScore.gameObject.SetActive (!_locked);
		}
	}

	private int _score;
	public int score
	{
		get{ return _score; }
		set{ 
			_score = value;
			levelScore.text = _score.ToString ();
		}
	}

	private BattleData battleData;
	public BattleData data
	{
		get{ return battleData; }
	}

	public delegate void OnEntranceClick(BattleData battleData);
	public event OnEntranceClick onEntranceClick;
	private string[] levelName = {
		"Level1(time)",
		"Leve2(step)",
		"Level3(survival)",
		"Level4(time+score fury)",
		"Level5(trick)",
		"Level6(time+eliminate fury)",
		"Level7(time+super score fury)",
		"Level8(time+easy score fury)"
	};

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void init(BattleData _battleData)
	{
		battleData = _battleData;
		// level is 1-based: level 1 reads index 0 and level 8 reads index 7, and a level outside
		// 1..8 throws.
		levelTitle.text = levelName[battleData.level - 1];
		locked = false;
		score = 0;
	}
	
	#region interface implementation
	public void OnPointerClick(PointerEventData eventData)
	{
		if (onEntranceClick != null && !locked) {
			onEntranceClick (this.battleData);
		}
	}
	
	public void OnPointerEnter(PointerEventData eventData)
	{
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
	}
	#endregion
}
