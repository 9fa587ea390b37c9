// Device stand-in: the Android activity that receives gmTerminator's messages. Message 2 (the settings' privacy button) is routed
// back to the game's privacy settings (GDPRClientService.ShowPrivacyPolicySettings), as the device does; the others are only logged.
using BrataRen.MergeDragons;

namespace Player
{
	public static class AndroidActivity
	{
		public static void Receive(string method, string message)
		{
			if (method == "u3dToJava_msg" && message == "2") LorraVex.GetGDPRService().ShowPrivacyPolicySettings();
		}
	}
}
