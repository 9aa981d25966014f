/// <summary>
/// Static helpers for one specific entry. They compare ids against two fixed constants, report it
/// unlocked when the current profile's dobbleInfos contains that id (false with no profile), read
/// the linked id from LinkedAccountInfo, and check whether tutorial 12 is complete.
/// </summary>
public class NordadexAccountDobbleUtility
{
	public const string NordadexDobbleId = "Dobble_9";
	public const string NordadexDobbleCardId = "DobbleCard_9";

	public static bool IsNordadexDobble(string dobbleId)
	{
		return NordadexDobbleId == dobbleId;
	}

	public static bool IsNordadexDobbleCard(string dobbleCardId)
	{
		return NordadexDobbleCardId == dobbleCardId;
	}

	public static bool IsUnlocked()
	{
		if(UserProfile.current == null)
		{
			return false;
		}
		
		return UserProfile.current.gameInfo.dobbleInfos.ContainsKey(NordadexDobbleId);
	}
	
	public static bool HasLinkedNordadexId()
	{
		return !string.IsNullOrEmpty(LinkedAccountInfo.playrealId);
	}
	
	public static string GetLinkedNordadexId()
	{
		return LinkedAccountInfo.playrealId;
	}
	
	public static bool HasCompleteTargetTutorial()
	{
		return TutorialProgressRecorder.IsTutorialCompleted(12);
	}
}
