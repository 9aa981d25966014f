/*
 * Places symbols on a card as up to three fixed points near the origin plus an evenly spaced ring
 * of radius r, returned either as Vector2 lists or as SymbolPos objects that also carry angle and
 * scale. In the ring-only layout GeneratePosByType picks a random ring slot and
 * GenerateSymbolPosByType reuses it through the static srandomIndex, so call the Vector2 version
 * first with the same symbolNum to get matching layouts. Other helpers build a centre-plus-ring
 * list and shuffle a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SymbolPosCalculator : MonoBehaviour
{
	/// <summary>
	/// Radius-1 points aligned by index with the current ring; cleared at the start of each ring
	/// pass.
	/// </summary>
	private static List<Vector2> smallCirclePosList = new List<Vector2>();

	/// <summary>
	/// Slot picked by RemoveTwoPositions and read back by RemoveTwoSymbolPositions; starts at 0.
	/// </summary>
	private static int srandomIndex;

	/// <summary>
	/// innerVList is cleared and refilled with the middle points only. The returned list holds
	/// those first, then the ring, sized so the total is symbolNum; for example, THR_IN_MIDDLE with
	/// 8 gives 3 middle points and a 5-point ring. A PosType matching no case returns an empty
	/// list.
	/// </summary>
	public static List<Vector2> GeneratePosByType(PosType posType, float r, int symbolNum, List<Vector2> innerVList)
	{
		innerVList.Clear();
		List<Vector2> list = new List<Vector2>();
		Vector2 vector = Vector2.zero;
		switch (posType)
		{
		case PosType.ONE_IN_MIDDLE:
			list.Add(vector);
			innerVList.Add(vector);
			SymbolPosCalculator.GeneratePosByRadians(list, r, symbolNum, vector, 1);
			break;
		case PosType.TWO_IN_MIDDLE:
		{
			Vector2 vector2 = new Vector2(0.8f, 0f);
			list.Add(vector2);
			innerVList.Add(vector2);
			Vector2 vector3 = new Vector2(-0.8f, 0f);
			list.Add(vector3);
			innerVList.Add(vector3);
			SymbolPosCalculator.GeneratePosByRadians(list, r, symbolNum, vector, 2);
			break;
		}
		case PosType.THR_IN_MIDDLE:
		{
			Vector2 vector4 = new Vector2(0f, 0.8f);
			list.Add(vector4);
			innerVList.Add(vector4);
			Vector2 vector5 = new Vector2(0.8f, -0.5f);
			list.Add(vector5);
			innerVList.Add(vector5);
			Vector2 vector6 = new Vector2(-0.8f, -0.5f);
			list.Add(vector6);
			innerVList.Add(vector6);
			SymbolPosCalculator.GeneratePosByRadians(list, r, symbolNum, vector, 3);
			break;
		}
		case PosType.NO_IN_MIDDLE:
			// -2 widens the ring to symbolNum + 2 slots and two are removed later, so 8 symbols
			// give a 10-point ring at 36° steps and end with 8.
			SymbolPosCalculator.GeneratePosByRadians(list, r, symbolNum, vector, -2);
			break;
		}
		return list;
	}

	/// <summary>
	/// Ring points start at center + (r, 0) and step by 2π/ringNum in increasing angle. If ringNum
	/// is 0, the float division gives infinity, but the loop adds nothing.
	/// </summary>
	private static void GeneratePosByRadians(List<Vector2> posList, float r, int symbolNum, Vector2 center, int centerNum)
	{
		SymbolPosCalculator.smallCirclePosList.Clear();
		int ringNum = symbolNum - centerNum;
		float angleStep = 2f * Mathf.PI / ringNum;
		for (int i = 0; i < ringNum; i++)
		{
			float x = center.x + r * Mathf.Cos(angleStep * i);
			float y = center.y + r * Mathf.Sin(angleStep * i);
			Vector2 item = new Vector2(x, y);
			// The same angle at radius 1 is kept so the chosen slot can later be swapped for it.
			if (centerNum < 0)
			{
				float x2 = center.x + 1f * Mathf.Cos(angleStep * i);
				float y2 = center.y + 1f * Mathf.Sin(angleStep * i);
				Vector2 item2 = new Vector2(x2, y2);
				SymbolPosCalculator.smallCirclePosList.Add(item2);
			}
			posList.Add(item);
		}
		if (centerNum < 0)
		{
			SymbolPosCalculator.RemoveTwoPositions(posList);
		}
	}

	/// <summary>
	/// Moves a random slot to its radius-1 point and deletes its two ring neighbours. Indices match
	/// smallCirclePosList because this layout has no middle points. The ring wraps, so slot 0 loses
	/// slot 1 and the last slot, and the last slot loses its predecessor and slot 0.
	/// </summary>
	private static void RemoveTwoPositions(List<Vector2> posList)
	{
		int num = UnityEngine.Random.Range(0, posList.Count);
		SymbolPosCalculator.srandomIndex = num;
		posList[num] = SymbolPosCalculator.smallCirclePosList[num];
		if (num == 0)
		{
			posList.RemoveAt(num + 1);
			posList.RemoveAt(posList.Count - 1);
		}
		else if (num == posList.Count - 1)
		{
			posList.RemoveAt(num - 1);
			posList.RemoveAt(0);
		}
		else
		{
			posList.RemoveAt(num - 1);
			// Removing num - 1 shifts the list down, so num now holds the old num + 1 neighbour.
			posList.RemoveAt(num);
		}
	}

	/// <summary>
	/// Same layouts as GeneratePosByType but as SymbolPos objects; middle entries only have pos
	/// set, and innerVList is not involved.
	/// </summary>
	public static List<SymbolPos> GenerateSymbolPosByType(PosType posType, float r, int symbolNum)
	{
		List<SymbolPos> list = new List<SymbolPos>();
		SymbolPos symbolPos = new SymbolPos();
		symbolPos.pos = Vector2.zero;
		switch (posType)
		{
		case PosType.ONE_IN_MIDDLE:
			list.Add(symbolPos);
			SymbolPosCalculator.GenerateSymbolPosByRadians(list, r, symbolNum, Vector2.zero, 1);
			break;
		case PosType.TWO_IN_MIDDLE:
		{
			SymbolPos symbolPos2 = new SymbolPos();
			symbolPos2.pos = new Vector2(0.8f, 0f);
			list.Add(symbolPos2);
			SymbolPos symbolPos3 = new SymbolPos();
			symbolPos3.pos = new Vector2(-0.8f, 0f);
			list.Add(symbolPos3);
			SymbolPosCalculator.GenerateSymbolPosByRadians(list, r, symbolNum, Vector2.zero, 2);
			break;
		}
		case PosType.THR_IN_MIDDLE:
		{
			SymbolPos symbolPos4 = new SymbolPos();
			symbolPos4.pos = new Vector2(0f, 0.8f);
			list.Add(symbolPos4);
			SymbolPos symbolPos5 = new SymbolPos();
			symbolPos5.pos = new Vector2(0.8f, -0.5f);
			list.Add(symbolPos5);
			SymbolPos symbolPos6 = new SymbolPos();
			symbolPos6.pos = new Vector2(-0.8f, -0.5f);
			list.Add(symbolPos6);
			SymbolPosCalculator.GenerateSymbolPosByRadians(list, r, symbolNum, Vector2.zero, 3);
			break;
		}
		case PosType.NO_IN_MIDDLE:
			SymbolPosCalculator.GenerateSymbolPosByRadians(list, r, symbolNum, Vector2.zero, -2);
			break;
		}
		return list;
	}

	/// <summary>
	/// Mirrors GeneratePosByRadians but also stores each ring angle in degrees; for example, the
	/// third point of an 8-point ring gets 90.
	/// </summary>
	private static void GenerateSymbolPosByRadians(List<SymbolPos> posList, float r, int symbolNum, Vector2 center, int centerNum)
	{
		SymbolPosCalculator.smallCirclePosList.Clear();
		int ringNum = symbolNum - centerNum;
		float angleStep = 2f * Mathf.PI / ringNum;
		for (int i = 0; i < ringNum; i++)
		{
			float angle = angleStep * i;
			float x = center.x + r * Mathf.Cos(angle);
			float y = center.y + r * Mathf.Sin(angle);
			SymbolPos symbolPos = new SymbolPos();
			symbolPos.pos = new Vector2(x, y);
			symbolPos.angle = angle * Mathf.Rad2Deg;
			posList.Add(symbolPos);
			if (centerNum < 0)
			{
				float x2 = center.x + 1f * Mathf.Cos(angle);
				float y2 = center.y + 1f * Mathf.Sin(angle);
				Vector2 item = new Vector2(x2, y2);
				SymbolPosCalculator.smallCirclePosList.Add(item);
			}
		}
		if (centerNum < 0)
		{
			SymbolPosCalculator.RemoveTwoSymbolPositions(posList);
		}
	}

	/// <summary>
	/// Reuses srandomIndex instead of drawing again, so the index must fall inside this ring. The
	/// kept slot also gets scale 2.
	/// </summary>
	private static void RemoveTwoSymbolPositions(List<SymbolPos> posList)
	{
		int index = SymbolPosCalculator.srandomIndex;
		posList[index].pos = SymbolPosCalculator.smallCirclePosList[index];
		posList[index].scale = 2f;
		if (index == 0)
		{
			posList.RemoveAt(index + 1);
			posList.RemoveAt(posList.Count - 1);
		}
		else if (index == posList.Count - 1)
		{
			posList.RemoveAt(index - 1);
			posList.RemoveAt(0);
		}
		else
		{
			posList.RemoveAt(index - 1);
			posList.RemoveAt(index);
		}
	}

	/// <summary>
	/// center's z is dropped on conversion to Vector2. It goes first, followed by symbolNum - 1
	/// ring points; for example, symbolNum 7 gives six points 60° apart.
	/// </summary>
	public static List<Vector2> GeneratePosByCenterPoint(Vector3 center, float r, int symbolNum)
	{
		List<Vector2> list = new List<Vector2>();
		list.Add(center);
		float angleStep = 2f * Mathf.PI / (symbolNum - 1);
		for (int i = 0; i < symbolNum - 1; i++)
		{
			float x = center.x + r * Mathf.Cos(angleStep * i);
			float y = center.y + r * Mathf.Sin(angleStep * i);
			Vector2 item = new Vector2(x, y);
			list.Add(item);
		}
		return list;
	}

	/// <summary>
	/// Shuffles into a new list by inserting each item at a random index from 0 to the current
	/// count inclusive, since int Random.Range excludes its upper bound. targetList itself is
	/// unchanged, and each index is logged.
	/// </summary>
	public static List<Vector2> ReOrderPosList(List<Vector2> targetList)
	{
		List<Vector2> list = new List<Vector2>();
		foreach (Vector2 item in targetList)
		{
			int b = list.Count + 1;
			int num = UnityEngine.Random.Range(0, b);
			Debug.Log("index=" + num);
			list.Insert(num, item);
		}
		return list;
	}
}
