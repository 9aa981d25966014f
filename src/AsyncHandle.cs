using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Yield this from a coroutine to wait until finished is set; Current is always null.
/// </summary>
public class AsyncHandle: IEnumerator
{
	//The data to be as the result of of the async operation;
	public object error { get; set; }

	public object data { get; set; }

	public bool finished { get; internal set; }


	public AsyncHandle()
	{

	}

	public object Current { get { return null; } }  

	public bool MoveNext()
	{
		if (finished)
		{
			return false;
		}

		return true;
	}

	public virtual void Reset()
	{
		data = null;
		error = null;
		finished = false;
	}
}
