/// <summary>
/// How a PF_Bridge callback is shown: error puts up the error prompt, none leaves it to the caller.
/// </summary>
public enum MessageDisplayStyle
{
    none,
    error
}
