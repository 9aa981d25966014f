/*
 * Theme entry whose constructor stores id and amount as strings and marks it activated.
 */
using UnityEngine;

public class ThemeSet 
{
	public string id;
	public string name;		
	public string description;
	public string icon;		
	public string amount;
	
	public ThemeSet(int themeID , int num)
	{
		id = themeID.ToString();
		amount = num.ToString();
		isActivated = true;
	}

	public bool isActivated{ get; set; }
}
