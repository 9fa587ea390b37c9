// Stand-in for gmTerminator (the game's Android bridge to its Java activity): the message is logged to the console and handed to the activity the host sets.
using System;

public class gmTerminator
{
    public static gmTerminator gm { get; } = new gmTerminator();

    /// <summary>The device's side that receives the messages (method, message), as the Java activity does; set by the host.</summary>
    public Action<string, string> Activity;

    public void gmst_sendMsgToAndroid(string method, string message)
    {
        Console.WriteLine("[gmTerminator] " + method + "(" + message + ")");
        Activity?.Invoke(method, message);
    }
}
