/*
 * Holds the timing and multiplier rules shared by timed effects, with virtual properties so a
 * subclass can keep the values in storage. An effect applies between TimeBegin and TimeEnd. A
 * multiplier of zero or less disables it.
 */
using UnityEngine;

using System;

public abstract class TimedEffectBase
{
	protected TimedEffectBase()
	{
	}

	public virtual double TimeBegin { get; protected set; }

	public virtual double TimeEnd { get; protected set; }

	public virtual double Multiplier { get; set; }

	public double SecondsRemaining
	{
		get
		{
			return Math.Max(0.0d, this.TimeEnd - Main.CurrentTime);
		}
	}

	public virtual void add_time(double seconds)
	{
		// An expired effect restarts its window at the current time before the extra seconds are
		// added.
		if (this.TimeEnd < Main.CurrentTime)
		{
			this.TimeBegin = Main.CurrentTime;
			this.TimeEnd = this.TimeBegin;
		}

		this.TimeEnd += seconds;
	}

	public virtual void set_time(double seconds)
	{
		if (this.TimeEnd < Main.CurrentTime)
		{
			this.TimeBegin = Main.CurrentTime;
			this.TimeEnd = this.TimeBegin;
		}

		this.TimeEnd = Main.CurrentTime + seconds;
	}

	/// <summary>
	/// Converts work time into wall time when the effect runs faster during its window. Example:
	/// multiplier 2, window 10 to 20, begin 0, duration 30 gives 10 before, 10 during (covering 20
	/// units of work) and 0 after, for 20 in total.
	/// </summary>
	public double get_duration_bonus(double duration, double begin)
	{
		if (this.Multiplier <= 0.0d)
			return duration;

		double before_effect = Math.Min(duration, Math.Max(0.0d, this.TimeBegin - begin));
		double end = Math.Max(0.0d, this.TimeEnd - begin - before_effect);
		double during_effect = Math.Max(0.0d, Math.Min(end, (duration - before_effect) / this.Multiplier));
		double after_effect = Math.Max(0.0d, duration - before_effect - during_effect * this.Multiplier);

		return before_effect + during_effect + after_effect;
	}

	public double get_bonus(double value, double time)
	{
		if (this.Multiplier <= 0.0d || time < this.TimeBegin || time > this.TimeEnd)
			return value;
		return this.Multiplier * value;
	}
}
