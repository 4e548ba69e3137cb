/// <summary>
/// Turns a lucky event into a timed effect: the constructor sets Multiplier from the event's value
/// and adds its duration as time, and three properties report the event's type, size and lineage,
/// or Invalid without an event.
/// </summary>
public class LuckyEventTimedEffect : TimedEffectBase
{
    private LuckyEvent m_lucky_event;

    public LuckyEventTimedEffect( LuckyEvent lucky_event )
    {
        m_lucky_event = lucky_event;
        Multiplier = m_lucky_event.Value;

        add_time( lucky_event.Duration );
    }

    public LuckyEventType LuckyEventType
    {
        get { return m_lucky_event != null ? m_lucky_event.LuckyEventType : LuckyEventType.Invalid; }
    }

    public LuckyEventSize LuckyEventSize
    {
        get { return m_lucky_event != null ? m_lucky_event.LuckyEventSize : LuckyEventSize.Invalid; }
    }

    public LineageType LineageType
    {
        get { return m_lucky_event != null ? m_lucky_event.LineageType : LineageType.Invalid; }
    }
}
