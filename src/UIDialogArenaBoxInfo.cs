/*
 * Shows the reward ranges of a list of arena boxes in parallel text rows, one row per box. Row i
 * is filled from the i-th box and the i-th entry of each serialized text list. Close plays a sound
 * and destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDialogArenaBoxInfo : UIBase {
	[SerializeField] private List<Text> _txtTitleNameList;
	[SerializeField] private List<Text> _txtGoldNumList;
	[SerializeField] private List<Text> _txtCardNumList;
	[SerializeField] private List<Text> _txtGemNumList;
	[SerializeField] private Button _btnClose;

	private void Start() {
		_btnClose.onClick.AddListener(OnClickClose);
	}

	protected override void OnEnable() {
		base.OnEnable();
	}

	protected override void OnDisable() {
		base.OnDisable();
	}

	protected override void OnEscape() {
		OnClickClose();
	}

	public void SetTitleName(string name) {
	}

	public void Init(List<PVPArenaBoxInfo> arenaBoxInfos) {

		// Each serialized list is indexed by i, so every one of them needs at least
		// arenaBoxInfos.Count entries.
		for (int i = 0; i < arenaBoxInfos.Count; i++) {
			string icon = GamePlayDataManager.instance.rewardBoxInfos[arenaBoxInfos[i].itemId].icon;
			_txtTitleNameList[i].text = LocalizationManager.Get(arenaBoxInfos[i].name);
			int missionChapter = -1; //set to -1 first, in case of lacking.
			// Chapters are scanned in order. Empty chapters, and chapters whose first mission has
			// no progress entry, are skipped without ending the scan; the first locked one ends
			// it. Example: chapters 0 and 1 unlocked and chapter 2 locked gives missionChapter =
			// 2.
			for (int j = 0; j < PVEDataManager.instance.chapterList.Count; j++) {
				List<BattleData> chapter = PVEDataManager.instance.chapterList[j];
				if (chapter == null || chapter.Count == 0){
					continue;
				}
				int missionId = chapter[0].missionId;
				PVEProgressInfo info = null;
				if (!UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(missionId, out info)) {
					continue;
				}
				if(info.locked) {
					break;
				}
				missionChapter = j + 1;
			}
			// This returns from the whole Init, not just this row, so this row and all later rows
			// keep their prefab text.
			if (missionChapter <= 0) {
				return;
			}
			RewardBoxTemplateInfo templateInfo;
			if (!GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(arenaBoxInfos[i].itemId, out templateInfo)) {
				return;
			}
			// Equal bounds show one number, otherwise "min-max". Both use n0 grouping in the
			// current culture, e.g. 1000 and 2500 become "1,000-2,500".
			if (templateInfo.minGold == templateInfo.maxGold) {
                _txtGoldNumList[i].text = string.Format("{0}", string.Format("{0:n0}", templateInfo.minGold));
            }
			else {
                _txtGoldNumList[i].text = string.Format("{0}-{1}", string.Format("{0:n0}", templateInfo.minGold), string.Format("{0:n0}", templateInfo.maxGold));
            }
			// A zero card count hides the card text instead of showing 0.
			if (templateInfo.dropItemNum == 0)
			{
				_txtCardNumList[i].gameObject.SetActive(false);
			} else {
				_txtCardNumList[i].text = templateInfo.dropItemNum.ToString();
			}
			
			if(templateInfo.minGem == templateInfo.maxGem) {
                _txtGemNumList[i].text = string.Format("{0}", string.Format("{0:n0}", templateInfo.minGem));
            }
			else {
                _txtGemNumList[i].text = string.Format("{0}-{1}", string.Format("{0:n0}", templateInfo.minGem), string.Format("{0:n0}", templateInfo.maxGem));
            }
		}
    }

	private void OnClickClose() {
		AudioManager.Instance.PlaySFX("SFX_Back");
		// The object is destroyed rather than hidden, so showing the dialog again needs a new
		// instance.
		UnityEngine.Object.Destroy(gameObject);
	}
}
