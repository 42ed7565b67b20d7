/// <summary>
/// Only holds the delegate type used for animation-complete callbacks.
/// </summary>
public class chat_manager
{
    public delegate void begintalkoverAction();
}
