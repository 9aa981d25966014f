using UnityEngine;

//collect the information about this elimination
public class EliminationInfo
{
	/// <summary>
	/// Each new instance starts at zero; this class never changes it.
	/// </summary>
	public int allEliminatedNum = 0;
}
