/*
 * Registers three signal ids, game, menu and customize, through EventSignal.Define at type
 * initialization.
 */
using static ZalmeLio.Hsm;
using EvlaVex;

public class WispSignals : Signal
{
	public static int gameSignal = EventSignal.Define("game", 1);

	public static int menuSignal = EventSignal.Define("menu", 1);

	public static int customizeSignal = EventSignal.Define("customize", 1);
}
