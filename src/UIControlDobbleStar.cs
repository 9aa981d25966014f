/*
 * Shows a star rating by activating the first num objects in _starList.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIControlDobbleStar : MonoBehaviour
{
    [SerializeField] private List<GameObject> _starList;
    public void SetStarNum(int num)
    {
        for (int i = 0; i < num; i++)
        {
            _starList[i].SetActive(true);
        }
    }
}
