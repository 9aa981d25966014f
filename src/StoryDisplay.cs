/*
 * Controls the story dialogue shown before and after a battle. InitStory takes the intro and outro
 * IDs from the battle data, loads their dialogue lists from StoryDataManager and links itself to a
 * UIStoryDisplay. Intro and outro each move through EStoryState. The display pulls entries one at
 * a time through GetNextStoryData, which uses one shared cursor for both lists. InitStory must
 * come before either Play call, and the End methods free the lists and hide or destroy the display
 * object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryController
{
    public enum EStoryState
    {
        no_story,
        initing,
        enable_play,
        playing,
        over,
        destroyed
    }

    /// <summary>
    /// The states are set by InitStory and ParseData, advanced to playing by the Play methods, and
    /// to over by the End methods or when GetNextStoryData runs out.
    /// </summary>
    public EStoryState IntroStoryState;
    public EStoryState OutroStoryState;

    StoryDataManager storyDataManager;
    UIStoryDisplay uiStoryDisplay;

    string introID;
    string outroID;

    List<StoryData> introDataList;
    List<StoryData> outroDataList;
    /// <summary>
    /// One cursor shared by the intro and outro lists. It is reset to 0 whenever either one ends.
    /// </summary>
    int currData;

    private string introDobbleID;
    private string outroDobbleID;

    public string dobbleID;

    public StoryController()
    {

    }

    public void InitStory(BattleData battleData, StoryDataManager storyDataManager, UIStoryDisplay uistoryDisplay)
    {
        IntroStoryState = EStoryState.initing;
        OutroStoryState = EStoryState.initing;
        introID = battleData.intro;
        outroID = battleData.outro;
        currData = 0;

        this.storyDataManager = storyDataManager;
        this.uiStoryDisplay = uistoryDisplay;

        uistoryDisplay.SetData(battleData);
        uistoryDisplay.SetStoryController(this);

        ParseData();
    }

    void ParseData()
    {
        // Stories are parsed only once the data manager reports READY_TO_SHOW. Otherwise
        // everything is torn down at once.
        if (storyDataManager.DataState == StoryDataManager.EStoryDataState.READY_TO_SHOW)
        {
            //Intro story
            if (introID != null)
            {
                introDataList = storyDataManager.GetStoryDataListByID(introID);
                if (introDataList == null)
                {
                    // The intro is parsed first, so the outro state is still initing here and
                    // EndIntroStory hides the display without destroying it.
                    EndIntroStory();
                }
                else
                {
                    IntroStoryState = EStoryState.enable_play;
                }
            }
            else
            {
                IntroStoryState = EStoryState.no_story;
            }

            //Outro story
            if (outroID != null)
            {
                outroDataList = storyDataManager.GetStoryDataListByID(outroID);
                if (outroDataList == null)
                {
                    // If an intro is going to play, the display is kept alive for it.
                    // EndIntroStory destroys the display later, once it sees the outro as
                    // no_story.
                    if (IntroStoryState == EStoryState.enable_play)
                    {
                        OutroStoryState = EStoryState.no_story;
                    }
                    else
                    {
                        EndOutroStory();
                    }
                }
                else
                {
                    OutroStoryState = EStoryState.enable_play;
                }
            }
            else
            {
                OutroStoryState = EStoryState.no_story;
            }
        }
        else
        {
            DestroyStory();
        }

        if (introDataList != null)
        {
            // Uses the first entry whose speaker is not "Singgle" as the story's dobble. The ID
            // stays null if every entry is "Singgle".
            foreach (StoryData temp in introDataList)
            {
                if (temp.dobbleID != "Singgle")
                {
                    this.introDobbleID = temp.dobbleID;
                    break;
                }
            }
        }

        if (outroDataList != null)
        {
            foreach (StoryData temp in outroDataList)
            {
                if (temp.dobbleID != "Singgle")
                {
                    this.outroDobbleID = temp.dobbleID;
                    break;
                }
            }
        }
    }

    public void PlayIntroStory()
    {
        IntroStoryState = EStoryState.playing;
        // Tells the display which dobble this story features before control passes to the
        // display's OnClickNext.
        dobbleID = introDobbleID;
        uiStoryDisplay.gameObject.SetActive(true);
        uiStoryDisplay.OnClickNext();
        Debug.Log("StoryController.cs: PlayIntroStory()--> The intro story is playing");
    }

    public void PlayOutroStory()
    {
        OutroStoryState = EStoryState.playing;
        dobbleID = outroDobbleID;
        uiStoryDisplay.gameObject.SetActive(true);
        uiStoryDisplay.OnClickNext();
        Debug.Log("StoryController.cs: PlayOutroStory()--> The outro story is playing");
    }

    public void PauseStory()
    {

    }
    public void DestroyStory()
    {
        IntroStoryState = EStoryState.destroyed;
        OutroStoryState = EStoryState.destroyed;

        // Safe to call when InitStory never linked a display or lists, because each part is
        // checked for null.
        if (uiStoryDisplay != null)
        {
            GameObject.Destroy(uiStoryDisplay.gameObject);
        }
        if (introDataList != null)
        {
            introDataList.Clear();
            introDataList = null;
        }
        if (outroDataList != null)
        {
            outroDataList.Clear();
            outroDataList = null;
        }
    }

    public void EndIntroStory()
    {
        IntroStoryState = EStoryState.over;

        uiStoryDisplay.gameObject.SetActive(false);
        // The display is destroyed only when no outro follows. Otherwise it is only hidden so the
        // outro can reuse it.
        if (OutroStoryState == EStoryState.no_story)
        {
            if (uiStoryDisplay != null)
            {
                GameObject.Destroy(uiStoryDisplay.gameObject);
            }
        }

        //destroy intro story data
        if (introDataList != null)
        {
            introDataList.Clear();
            introDataList = null;
        }
        //reset index
        currData = 0;
    }
    public void EndOutroStory()
    {
        OutroStoryState = EStoryState.over;

        if (uiStoryDisplay != null)
        {
            GameObject.Destroy(uiStoryDisplay.gameObject);
        }

        //destroy outro story data
        if (outroDataList != null)
        {
            outroDataList.Clear();
            outroDataList = null;
        }
        //reset index
        currData = 0;

        // The tutorial trigger here receives the battle level, while the one fired in
        // GetNextStoryData receives the mission ID.
        MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PVELevelTutorialTrigger), BattleManager.Instance.battleData.level);
    }

    /// <summary>
    /// Returns the next entry of whichever story is playing, or null once the list is exhausted.
    /// Returning null also marks that story over and resets the cursor. Example: with 3 intro
    /// entries, calls return entries 0, 1 and 2, and the fourth returns null and fires the tutorial
    /// trigger.
    /// </summary>
    public StoryData GetNextStoryData()
    {
        StoryData temp = null;

        if (IntroStoryState == EStoryState.playing)
        {
            if (currData == introDataList.Count)
            {
                IntroStoryState = EStoryState.over;
                currData = 0;
                MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PVELevelTutorialTrigger), BattleManager.Instance.battleData.missionId);

            }
            else
            {
                temp = introDataList[currData];
                currData++;
            }
        }
        if (OutroStoryState == EStoryState.playing)
        {
            if (currData == outroDataList.Count)
            {
                OutroStoryState = EStoryState.over;
                currData = 0;
            }
            else
            {
                temp = outroDataList[currData];
                currData++;
            }
        }
        return temp;
    }


}

public class StoryData
{
    public string ID;       //StoryID
    public string dobbleID; //"AN001", "Singgle"
    public string words;    //LocID
    public string nextID;   //next StoryID

    public enum EStoryType
    {
        one_dobble,     //只出现一只动物的对话
        one_singgle,    //只出现singgle的对话
        dobble_singgle  //既出现动物,又出现singgle的对话
    };
    public EStoryType storyType;

    public StoryData()
    {

    }
    public override string ToString()
    {
        // Appending to a null string works as appending to an empty one. The parts are joined with
        // no separator between them.
        string debugString = null;
        debugString += "ID" + ": " + ID.ToString();
        debugString += "Dobble" + ": " + dobbleID.ToString();
        debugString += "nextID" + ": " + nextID.ToString();
        debugString += "Type" + ": " + storyType.ToString();
        return debugString;
    }
}
