/*
 * Dropdown that records the theme item component of each list row it creates, then marks rows
 * locked or unlocked by index when the list opens. unlockNum, set from outside, is the count of
 * leading unlocked options.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDropdownSelectTheme : Dropdown {
    private Material grayMaterial;
    public List<UIControlThemeItem> dropdownItemList = new List<UIControlThemeItem>();
    private int unlockNum = 0;

    protected override void Awake() {
        base.Awake();
        grayMaterial = Resources.Load<Material>("Material/SpriteGreyMaterial");
    }

    protected override DropdownItem CreateItem(DropdownItem itemTemplate) {
        DropdownItem item = base.CreateItem(itemTemplate);
        dropdownItemList.Add(item.gameObject.GetComponent<UIControlThemeItem>());
        return item;
    }

    /// <summary>
    /// Dropdown.Show calls this after creating the items, so every row exists here; e.g. unlockNum
    /// 3 with five rows unlocks rows 0 to 2 and locks rows 3 and 4.
    /// </summary>
    protected override GameObject CreateBlocker(Canvas rootCanvas) {
        for (int i = 0; i < dropdownItemList.Count; i++) {
            if (dropdownItemList[i] != null) {
                if (i < unlockNum) {
                    dropdownItemList[i].SetIslock(false);
                } else {
                    dropdownItemList[i].SetIslock(true);
                }
            }
        }
        return base.CreateBlocker(rootCanvas);
    }

    protected override void DestroyDropdownList(GameObject dropdownList) {
        base.DestroyDropdownList(dropdownList);
        // Cleared along with the destroyed rows so the next opening starts from an empty list.
        dropdownItemList.Clear();
    }

    public void SetUnlockNum(int num) {
        unlockNum = num;
    }
}
