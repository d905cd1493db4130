/// <summary>
/// Messenger signal hashes, computed once when the class is initialised.
/// </summary>
public static class GameSignals
{
	public static int TapToContinue	= Messenger.SignalHash("tapToContinue");
	public static int ReplayStart	= Messenger.SignalHash("replayStart");
	public static int ReplayEnd		= Messenger.SignalHash("replayEnd");
}
