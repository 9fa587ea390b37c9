using System;

/// <summary>
/// A message queued by GuiManager for the developer error popup.
/// </summary>
public class DevMessage
{
	public string Message { get; private set; }

	public DevMessage(string message, bool showTrace)
	{
		Message = showTrace ? message + "\n" + Environment.StackTrace : message;
	}

	public DevMessage(Exception e)
	{
		Message = e.ToString();
	}

	public DevMessage(Exception e, string message)
	{
		Message = message + "\n" + e;
	}
}
