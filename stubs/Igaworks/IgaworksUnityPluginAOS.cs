// Stand-in for the Igaworks analytics plug-in for Android: an ad and analytics service, so a plain
// stand-in that records the calls the game makes, in order, in `calls`.
using System.Collections.Generic;

public static class IgaworksUnityPluginAOS
{
	public static List<string> calls = new List<string>();

	public static void InitPlugin() { calls.Add("InitPlugin"); }

	public static class Common
	{
		public static void startApplication() { calls.Add("startApplication"); }
		public static void startSession() { calls.Add("startSession"); }
		public static void endSession() { calls.Add("endSession"); }
	}
}
