/*
 * Shows a row of trick slots. InitDobbleTrick makes sure the requested number of slots exist,
 * creating any missing ones from the prefab as children, and resets them. LightItemsByCollectNum
 * then resets those slots and lights the first collectionNum of them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UITrickSymbolCollector : MonoBehaviour {

	public GameObject trickItemPrefab;

	private List<UITrickItem>  _listTrickItems = new List<UITrickItem>(4);
	private int _needTrickNum;

	public void InitDobbleTrick(int needTrickNum )
	{
		_needTrickNum = needTrickNum;
		for(int i = 0 ; i < needTrickNum ; i++)
		{		
			UITrickItem trickCell;
			
			// Slots from earlier calls are reused, and any beyond the count stay as they were:
			// after 5 and then 3, the slots at index 3 and 4 are left alone.
			if(i > _listTrickItems.Count -1)
			{
				GameObject go = (GameObject)Instantiate(trickItemPrefab);
				go.transform.SetParent(gameObject.transform);
				go.transform.localScale = Vector3.one;
				trickCell = go.GetComponent<UITrickItem>();
				_listTrickItems.Add(trickCell);
			}
			else
				trickCell = _listTrickItems[i];
			
			trickCell.Init();
		}
	}

	public void LightItemsByCollectNum(int collectionNum)
	{
		for(int j = 0; j < _needTrickNum ; j++)
			_listTrickItems[j].Init();

		// collectionNum must not exceed the number of slots created, or the index throws.
		for(int i =0 ; i < collectionNum  ;i++)
		{
			_listTrickItems[i].LightItem();
		}
	}
}
