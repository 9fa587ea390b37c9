// Stand-in for gmTerminator (the game's Android bridge to its Java activity): the message is logged to the console.
using System;

public class gmTerminator
{
    public static gmTerminator gm { get; } = new gmTerminator();

    public void gmst_sendMsgToAndroid(string method, string message)
    {
        Console.WriteLine("[gmTerminator] " + method + "(" + message + ")");
    }
}
