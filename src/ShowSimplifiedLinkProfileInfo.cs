/*
 * Copies a list of strings into an array of Text labels by index, alongside an Image that callers
 * set directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShowSimplifiedLinkProfileInfo : MonoBehaviour
{
    public Text[] simplifiedProfileInfo;
    public Image icon;

    public void ShowSimplifiedProfileInfo(List<string> information)
    {
        // Labels change only when the list has at least as many entries as there are labels; a
        // shorter list leaves all labels unchanged, and extra entries are ignored.
        if (information.Count >= simplifiedProfileInfo.Length)
        {
            for (int i = 0; i < simplifiedProfileInfo.Length; i++)
            {
                simplifiedProfileInfo[i].text = information[i];
            }
        }
    }
}
