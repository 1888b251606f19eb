/*
 * Animates float values over time and reports each step through a callback. A Value registers
 * itself in one of two static sets, one for values rising toward 1 and one for values falling
 * toward 0, and Update advances every registered value once per frame. The component is switched
 * on when the first value is registered and switched off once both sets are empty, so Update only
 * runs while something is moving. A value is in at most one set at a time, because registering it
 * in one direction removes it from the other.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class Animatronic : Essential<Animatronic>
{
	static void RegisterPositive(Value value)
	{
		if (positiveGoing.Contains(value))
			return;

		if (negativeGoing.Contains(value))
			negativeGoing.Remove(value);

		positiveGoing.Add(value);

		// Only the change from empty to one member switches the component on; later additions
		// leave the enabled flag as it is.
		if (positiveGoing.Count == 1)
			i.enabled = true;
	}

	static void RegisterNegative(Value value)
	{
		if (negativeGoing.Contains(value))
			return;

		if (positiveGoing.Contains(value))
			positiveGoing.Remove(value);

		negativeGoing.Add(value);

		if (negativeGoing.Count == 1)
			i.enabled = true;
	}

	public static void Unregister(Value value)
	{
		if (positiveGoing.Contains(value))
			positiveGoing.Remove(value);
		else if (negativeGoing.Contains(value))
			negativeGoing.Remove(value);

		if (positiveGoing.Count == 0 && negativeGoing.Count == 0)
			i.enabled = false;
	}

	/// <summary>
	/// The positive set is processed first. If that empties both sets, the method returns before
	/// the negative loop runs.
	/// </summary>
	void Update()
	{
		foreach(var value in positiveGoing)
		{
			// A value counts as finished only when t lands exactly on 1. A looping value wraps to
			// 0 instead, so it stays registered until Stop is called.
			if (value.NextPositiveValue())
				finishedPositive.Add(value);
		}

		//Remove values which have been finished.
		if (finishedPositive.Count > 0)
		{
			// Removal is deferred to this point because a HashSet cannot be changed while it is
			// being enumerated.
			foreach(var finished in finishedPositive)
				positiveGoing.Remove(finished);

			finishedPositive.Clear();

			if (positiveGoing.Count == 0 && negativeGoing.Count == 0)
			{
				// Disable this script as both collection are empty.
				enabled = false;
				return;
			}
		}

		foreach(var value in negativeGoing)
		{
			if (value.NextNegativeValue())
				finishedNegative.Add(value);
		}
			
		//Remove values which have been finished.
		if (finishedNegative.Count > 0)
		{
			foreach(var finished in finishedNegative)
				negativeGoing.Remove(finished);

			finishedNegative.Clear();

			//Dispose of if empty
			if (positiveGoing.Count == 0 && negativeGoing.Count == 0)
				enabled = false;
		}
	}

	public sealed class Value
	{
		public enum LerpType { Linear, Spring, EaseInOut, MagicalSinus }

		float t;
		readonly float speed;
		readonly LerpType lerpType;
		readonly System.Action<float> onValueChanged;
		bool loop;

		public Value(float speed, LerpType lerpType, System.Action<float> onValueChanged)
		{
			t = 0f;
			this.speed = speed;
			this.lerpType = lerpType;
			this.onValueChanged = onValueChanged;
		}

		public bool NextPositiveValue()
		{
			if (lerpType == LerpType.Spring)
			{
				// A spring step covers a fraction speed*deltaTime of the remaining distance. For
				// example, t=0.5, speed 4 and dt 0.025 give a step of 0.05, so t becomes 0.55. The
				// step shrinks as t nears 1, so t is snapped once it passes 0.999.
				t += (1f - t) * speed * Time.deltaTime;

				if (t > 0.999f)
				{
					if (loop)
						t = 0f;
					else
						t = 1f;
				}

				OnValueChanged();
			}
			else
			{
				t += speed * Time.deltaTime;

				if (t >= 1f)
				{
					if (loop)
						t = 0f;
					else
						t = 1f;
				}
			
				OnValueChanged();
			}

			return t == 1f;
		}

		public bool NextNegativeValue()
		{
			if (lerpType == LerpType.Spring)
			{
				// This mirrors the forward spring step. The step shrinks toward 0, so t is snapped
				// once it drops below 0.001.
				t -= t * speed * Time.deltaTime;

				if (t < 0.001f)
				{
					if (loop)
						t = 1f;
					else
						t = 0f;
				}

				OnValueChanged();
			}
			else
			{
				t -= speed * Time.deltaTime;

				if (t <= 0f)
				{
					if (loop)
						t = 1f;
					else
						t = 0f;
				}

				OnValueChanged();
			}

			return t == 0f;
		}

		void OnValueChanged()
		{
			// Any exception thrown by the callback is swallowed, including the exception from
			// invoking a null delegate, so one failing value does not break the loop in Update.
			try
			{
				if (lerpType == LerpType.EaseInOut)
					onValueChanged.Invoke(0.5f - 0.5f * Mathf.Cos(t * Mathf.PI));
				else if (lerpType == LerpType.MagicalSinus)
					onValueChanged.Invoke(MagicalSinus(t));
				else
					onValueChanged.Invoke(t);
			}
			catch{}
		}

		public void PlayForward(bool loop = false)
		{
			this.loop = loop;

			// t restarts from 0 even when the value is mid-tween, so replaying jumps back to the
			// start.
			t = 0f;

			RegisterPositive(this);

			// The callback receives the starting value immediately, before the next Update
			// advances it.
			OnValueChanged();
		}

		public void PlayBackward(bool loop = false)
		{
			this.loop = loop;

			t = 1f;

			RegisterNegative(this);

			OnValueChanged();
		}

		public void Stop()
		{
			loop = false;
			Unregister(this);
		}

		static float MagicalSinus(float x)
		{
			if (x <= 0f) return 0f;
			if (x >= 1f) return 1f;
			// The result overshoots 1 and decays back. For example, x=0.5 gives 1 - sin(5)*0.1 ≈
			// 1.096. The factor (0.1/x - 0.1) is 0 at x=1, so the curve meets the clamp at 1
			// without a jump.
			return 1f - Mathf.Sin(x * 10f) * (0.1f / x - 0.1f);
		}
	}

	static readonly HashSet<Value> positiveGoing = new HashSet<Value>();
	static readonly HashSet<Value> negativeGoing = new HashSet<Value>();

	/// <summary>
	/// These are scratch buffers shared by all values. Update fills them and then clears them in
	/// the same frame.
	/// </summary>
	static readonly HashSet<Value> finishedPositive = new HashSet<Value>();
	static readonly HashSet<Value> finishedNegative = new HashSet<Value>();
}
