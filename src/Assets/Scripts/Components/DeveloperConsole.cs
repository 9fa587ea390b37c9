/// <summary>
/// The in-game developer console; the HUD's console button asks for it.
/// </summary>
public static class DeveloperConsole
{
   public static bool ShowConsoleButtonPressed;
}
