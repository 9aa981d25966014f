using System.Collections.Generic;
using Dobble.Net;
using LitJson;
using UnityEngine;

// Which tutorials the player completed and which step is in progress, kept on the device (PlayerPrefs)
// as JSON {"<tutorial id>": true, ..., "inProgressTutorialId": n, "inProgressStepId": n} and synced with the server's copy.
public static class TutorialProgressRecorder
{
    private const string KEY = "TutorialProgress";
    private const string IN_PROGRESS_TUTORIAL = "inProgressTutorialId";
    private const string IN_PROGRESS_STEP = "inProgressStepId";

    // Steps of the game named in code by the tutorial that teaches them.
    public enum Step
    {
        energy_introduction = 11,
    }

    public static int inProgressTutorialId = -1;
    public static int inProgressStepId = -1;

    public static string LoadProgress()
    {
        return PlayerPrefs.GetString(KEY, "{}");
    }

    // Takes the server's copy of the progress, when it has one.
    public static void LoadFromUserData(Dictionary<string, object> data)
    {
        if (data == null)
        {
            return;
        }
        object value;
        inProgressTutorialId = data.TryGetValue(IN_PROGRESS_TUTORIAL, out value) ? System.Convert.ToInt32(value) : -1;
        inProgressStepId = data.TryGetValue(IN_PROGRESS_STEP, out value) ? System.Convert.ToInt32(value) : -1;
        Save(data);
    }

    public static bool IsTutorialCompleted(int tutorialId)
    {
        object value;
        return Progress().TryGetValue(tutorialId.ToString(), out value) && true.Equals(value);
    }

    public static bool IsTutorialCompleted(System.Enum tutorial)
    {
        return IsTutorialCompleted(System.Convert.ToInt32(tutorial));
    }

    public static bool AllTutorialsCompleted()
    {
        foreach (int tutorialId in TutorialConfig.sTutorialDict.Keys)
        {
            if (!IsTutorialCompleted(tutorialId))
            {
                return false;
            }
        }
        return true;
    }

    public static void UpdateProgress(int tutorialId, bool isCompleted)
    {
        Dictionary<string, object> progress = Progress();
        progress[tutorialId.ToString()] = isCompleted;
        Save(progress);
    }

    public static void UpdateInProgressTutorial(int tutorialId, int stepId)
    {
        inProgressTutorialId = tutorialId;
        inProgressStepId = stepId;
        Save(Progress());
    }

    // Sends the progress to the server's copy.
    public static void SyncProgress()
    {
        SyncDataParameter param = new SyncDataParameter();
        param.tutorialProgress = Progress();
        NetworkManager.instance.StartCoroutine(NetworkManager.instance.SendMessage<ISyncDataAPI, SyncDataParameter, SyncDataResult>(param));
    }

    public static void SkipAllTutorial()
    {
        foreach (int tutorialId in TutorialConfig.sTutorialDict.Keys)
        {
            UpdateProgress(tutorialId, true);
        }
        SyncProgress();
    }

    public static void ClearProgress()
    {
        inProgressTutorialId = -1;
        inProgressStepId = -1;
        PlayerPrefs.DeleteKey(KEY);
        PlayerPrefs.Save();
    }

    private static Dictionary<string, object> Progress()
    {
        return (Dictionary<string, object>)HSMiniJSON.Json.Deserialize(LoadProgress());
    }

    private static void Save(Dictionary<string, object> progress)
    {
        progress[IN_PROGRESS_TUTORIAL] = inProgressTutorialId;
        progress[IN_PROGRESS_STEP] = inProgressStepId;
        PlayerPrefs.SetString(KEY, JsonMapper.ToJson(progress));
        PlayerPrefs.Save();
    }
}
