/// <summary>
/// Stores an effect's begin time, end time and multiplier in SaveSystem under the caller's prefix
/// plus a fixed suffix. Instances built with the same prefix therefore read and write the same
/// saved state. Unset values read as 0, and a zero multiplier makes TimedEffectBase apply no bonus.
/// The two-argument constructor writes the multiplier at once, and clear deletes all three keys.
/// </summary>
public class TimedEffect : TimedEffectBase
{
	private const string SAVE_KEY_TIME_BEGIN = "DateBegin";
	private const string SAVE_KEY_TIME_END = "DateEnd";
	private const string SAVE_KEY_MULTIPLIER = "Multiplier";

	private string m_save_key_date_begin;
	private string m_save_key_date_end;
	private string m_save_key_multiplier;

	public TimedEffect(string save_key_prefix)
	{
		this.m_save_key_date_begin = save_key_prefix + SAVE_KEY_TIME_BEGIN;
		this.m_save_key_date_end = save_key_prefix + SAVE_KEY_TIME_END;
		this.m_save_key_multiplier = save_key_prefix + SAVE_KEY_MULTIPLIER;
	}

	public TimedEffect(string tag, double multiplier) : this(tag)
	{
		this.Multiplier = multiplier;
	}

	public override double TimeBegin
	{
		get
		{
			return SaveSystem.get_double(this.m_save_key_date_begin, 0.0d);
		}
		protected set
		{
			SaveSystem.set_double(this.m_save_key_date_begin, value);
		}
	}

	public override double TimeEnd
	{
		get
		{
			return SaveSystem.get_double(this.m_save_key_date_end, 0.0d);
		}
		protected set
		{
			SaveSystem.set_double(this.m_save_key_date_end, value);
		}
	}

	public override double Multiplier
	{
		get
		{
			return SaveSystem.get_double(this.m_save_key_multiplier, 0.0d);
		}
		set
		{
			SaveSystem.set_double(this.m_save_key_multiplier, value);
		}
	}

	public virtual void clear()
	{
		SaveSystem.delete_key(this.m_save_key_date_begin, SaveKeyType.Other);
		SaveSystem.delete_key(this.m_save_key_date_end, SaveKeyType.Other);
		SaveSystem.delete_key(this.m_save_key_multiplier, SaveKeyType.Other);
	}
}
