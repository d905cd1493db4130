// Host aid for the headless screen: the lines a console's output Text gains while its canvas is shown are printed,
// as "[console] line", where Unity would draw them (rich text tags rendered, i.e. left out).
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ConsoleScreen : MonoBehaviour
{
	public Canvas canvas;
	public Text output;
	string _shown = "";

	void LateUpdate()
	{
		if (!canvas.enabled || output.text == _shown)
			return;
		// The console trims its buffer from the front: find where the last shown text carries on.
		int trimmed = 0;
		while (trimmed < _shown.Length && !output.text.StartsWith(_shown.Substring(trimmed), System.StringComparison.Ordinal))
			trimmed++;
		var added = Regex.Replace(output.text.Substring(_shown.Length - trimmed), "</?(b|i|color|size)(=[^>]*)?>", "");
		foreach (var line in added.Split('\n'))
			if (line.Length > 0)
				System.Console.WriteLine("[console] " + line);
		_shown = output.text;
	}
}
