/*
 * Coroutine wait that ends after Trigger. Reading keepWaiting consumes the trigger, so each
 * Trigger releases only one wait.
 */
using UnityEngine;

public sealed class WaitForTrigger : CustomYieldInstruction
{
	private bool active;

	public WaitForTrigger ()
	{
		active = false;
	}

	public void Trigger ()
	{
		active = true;
	}

	public void Clear ()
	{
		active = false;
	}

	public override bool keepWaiting
	{
		get
		{
			if (active)
			{
				active = false;
				return false;
			}
			return true;
		}
	}
}
