/*
 * Empty base class whose virtual LevelUp does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class DobbleProperty {

	public DobbleProperty ()
	{
		
	}

	public virtual void LevelUp()
	{

	}
}
