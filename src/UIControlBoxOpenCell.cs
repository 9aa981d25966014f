/*
 * Drives one reward cell of a box-opening screen: Init resets the cell to a closed, shaking box
 * with a halo sized by its id, SetItem fills in the reward shown inside, and OpenBox swaps to the
 * open box and pops the reward in. Init must run before PauseShake, ResumeShake or OpenBox, since
 * it adds the AutoShake component those methods fetch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIControlBoxOpenCell : MonoBehaviour {
	public GameObject goItem;
	public Image imgBoxIcon;
	public Image imgBoxOpenIcon;
	public RectTransform rtfReward;

	public Image imgCardBg;
	public Image imgItemIcon;
	public Text txtNum;
	public Text txtName;

	public GameObject goHaloVfx;

	//設定碗蓋震盪
	public float box_speed = 8;		//碗蓋震盪頻率
	public float box_max_angle = 8;//碗蓋震盪角度
	public float box_max_IntervalTime = 5;		//碗蓋震盪間隔
	public int box_shakeCount = 4;		//碗蓋震盪次數

	public void SetItem(ItemInfo info) {
		imgItemIcon.sprite = DailyMissonController.instance.GetIcon(info);
		txtNum.text = string.Format("x{0}", info.count);
		txtName.text = DailyMissonController.instance.GetItemName(info);
		// DobbleCard also enlarges the icon to 180.6 square, and both card types show the card
		// background.
		if (info.type == ItemType.DobbleCard) {
			imgItemIcon.rectTransform.sizeDelta = new Vector2(180.6f, 180.6f);
			imgCardBg.gameObject.SetActive(true);
		}else if (info.type == ItemType.PowerCard) {
			imgCardBg.gameObject.SetActive(true);
		}else if (info.type == ItemType.UnlimitEnergy) {
			// For UnlimitEnergy the count is shown as a formatted duration rather than a plain
			// number.
			string str = TimeManager.instance.CDFormatStr(info.count);
			txtNum.text = string.Format("x{0}", str);
			imgCardBg.gameObject.SetActive(false);
		}else {
			imgCardBg.gameObject.SetActive(false);
		}
    }

	public void Init(int id) {
		gameObject.SetActive(true);
		rtfReward.gameObject.SetActive(false);
		imgBoxOpenIcon.gameObject.SetActive(false);
		imgBoxIcon.gameObject.SetActive(true);

		imgBoxIcon.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>("pvp_box_meatel");
		imgBoxOpenIcon.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>("pvp_box_meatel_open");



		//碗蓋加震盪
		AutoShake auto = imgBoxIcon.GetComponent<AutoShake>();
		if (auto==null) {
			auto = imgBoxIcon.gameObject.AddComponent<AutoShake>();
		}
		auto.isPingPong = true;
		auto.shakeTime = box_shakeCount;
		auto.maxAngle = box_max_angle;
		// The integer Range excludes 5, so startTime is one of 1, 1/2, 1/3 or 1/4.
		auto.startTime = 1f/Random.Range(1, 5);
		// With box_speed 8, speed lands between 8.125 and 9.
		auto.speed = box_speed + 1f / Random.Range(1f, box_speed);
		auto.isRandomInterval = true;
		auto.intervelTime = box_max_IntervalTime;
	
		//添加光圈特效
		float scale = 4;
		// Ids below 3 get size 6, 3-5 get 7 and 6-8 get 8, while any id of 9 or more keeps 4.
		if (id <3) {
			scale = 6;
		}else if (id <6) {
			scale = 7;
		}else if (id < 9) {
			scale = 8;
		}
		ParticleSystem[] particleSystems = goHaloVfx.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particle in particleSystems) {
			particle.startSize = scale;
		}
	}

	public void OpenBox() {
		StartCoroutine(StartOpenBox());
	}
	//暂停碗盖晃动
	public void PauseShake() {
		AutoShake auto = imgBoxIcon.GetComponent<AutoShake>();
		auto.isPingPong = false;
	}
	//恢复碗盖晃动
	public void ResumeShake() {
		AutoShake auto = imgBoxIcon.GetComponent<AutoShake>();
		auto.isPingPong = true;
	}

	public IEnumerator StartOpenBox() {
		imgBoxIcon.GetComponent<AutoShake>().isPingPong = false;
		imgBoxIcon.gameObject.SetActive(false);
		imgBoxOpenIcon.gameObject.SetActive(true);

		// The reward appears 0.3 s after the lid swap, then scales from zero to full size with an
		// elastic overshoot while the open box fades out over the same second.
		yield return new WaitForSeconds(0.3f);
		rtfReward.gameObject.SetActive(true);
		rtfReward.localScale = Vector3.zero*0.3f;
	
		LeanTween.scale(rtfReward.gameObject, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic);

		LeanTween.alpha(imgBoxOpenIcon.rectTransform, 0, 1f);
    }
}
