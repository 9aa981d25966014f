/*
 * Fills a card title with a name and level. Dobble titles also show the star rating, while other
 * titles hide the stars.
 */
using UnityEngine.UI;
using UnityEngine;
using PlayFab.ClientModels;

public class UIControlCardTitle : MonoBehaviour
{
    [SerializeField] private Text _txtName;
    [SerializeField] private UIControlDobbleStar _dobbleStar;
    [SerializeField] private Text _txtLevelInTitle;

    void Start () {
		
	}
	
    public void Init(string name, int star,int level,bool isDobble)
    {
        _txtName.text = name;
        _txtLevelInTitle.text = string.Empty + level;
        if (isDobble)
        {
            _dobbleStar.SetStarNum(star);
        }
        else
        {
            _dobbleStar.gameObject.SetActive(false);
            // Lowers the name 30 units into the space left by the hidden stars.
            _txtName.transform.localPosition = new Vector3(_txtName.transform.localPosition.x, _txtName.transform.localPosition.y - 30, _txtName.transform.localPosition.z);
        }
    }
}
