/// <summary>
/// How much is logged, from nothing to everything; e and w are short names for ERROR and WARNING.
/// </summary>
public enum LogLevel
{
    None        = 0,
    CRITICAL    = 1,
    ERROR       = 2,
    WARNING     = 3,
    Full        = 4,

    e           = ERROR,
    w           = WARNING,
}
