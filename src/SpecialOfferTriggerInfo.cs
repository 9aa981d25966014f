/*
 * Plain data holder: a trigger id, its Type kind and a count.
 */
using System;

public class SpecialOfferTriggerInfo
{
	public enum Type
	{
		Unknown,
		PlayerLevel,
		Trophy
	}

	public int id;

	public Type type;

	public int count;
}
