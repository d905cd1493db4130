/*
 * Turns listed Behaviours on and off by key or by on-screen button and shows their instructions in
 * an IMGUI box. Update polls key releases: selfToggle shows or hides the box, each entry's key
 * flips its behaviour, and appQuitKey quits. OnGUI draws the box, and with clickable set each line
 * is a button that also flips its behaviour.
 */
using UnityEngine;

[AddComponentMenu("Lab Assistants/Toggle Behaviour")]
public class ToggleBehaviour : MonoBehaviour 
{
	public bool showInstructions = true;

	public Vector2 position;
	public Vector2 size;

	public GUISkin skin;

	public KeyCode selfToggle = KeyCode.F1;
	public BehaviourToggle[] behaviours;
	public bool clickable = true;

	public KeyCode appQuitKey = KeyCode.Escape;

	public string preInstruction = string.Empty;
	public string postInstruction = string.Empty;

	public bool relativePosition = true;

	void OnGUI()
	{
		// Nothing is drawn while the box is hidden or has no entries; behaviours must not be null.
		if (!showInstructions || behaviours.Length == 0)
            return;

        float xPos = position.x;
        float yPos = position.y;
        // With relativePosition, position is a 0 to 1 fraction of the free space, so the box stays
        // on screen: x 0.5 on an 800 wide screen with size.x 200 gives xPos 300. Otherwise
        // position is in pixels.
        if (relativePosition) 
        {
            //keep posiiton between edges
            xPos = Mathf.Clamp01(xPos);
            yPos = Mathf.Clamp01(yPos);

            //assume input is 0 to 1
            xPos *= Screen.width - size.x;
            yPos *= Screen.height - size.y;
        }

        GUILayout.BeginArea(new Rect(xPos, yPos, size.x, size.y), skin.GetStyle("instruction"));

        if (preInstruction != string.Empty)
            GUILayout.Label(preInstruction);

        foreach (BehaviourToggle behaviour in behaviours)
        {
            // Disabled behaviours are tinted grey, and the tint is reset to white after the loop.
            GUI.color = behaviour.behaviour.enabled ? Color.white : Color.grey;
            if (clickable)
            {
                if (GUILayout.Button(string.Format("{0} {1}", behaviour.keyboardToggle, behaviour.instruction), skin.GetStyle("instructionLine")))
                    behaviour.behaviour.enabled = !behaviour.behaviour.enabled;
            }
            else
                GUILayout.Label(string.Format("{0} {1}", behaviour.keyboardToggle, behaviour.instruction), skin.GetStyle("instructionLine"));
        }

        GUI.color = Color.white;

        if (postInstruction != string.Empty)
            GUILayout.Label(postInstruction);

        GUILayout.EndArea();
	}

	void Update()
	{
        if (selfToggle != KeyCode.None && Input.GetKeyUp(selfToggle))
            showInstructions = !showInstructions;

        foreach (BehaviourToggle behaviour in behaviours)
        {
            // Only keys above None are polled, so an entry keyed None can be flipped only by
            // clicking.
            if (behaviour.keyboardToggle > KeyCode.None && Input.GetKeyUp(behaviour.keyboardToggle))
                behaviour.behaviour.enabled = !behaviour.behaviour.enabled;
        }

        if (appQuitKey != KeyCode.None && Input.GetKeyUp(appQuitKey))
        { 
            Application.Quit();
        }
	}

	[System.Serializable]
	public class BehaviourToggle
	{
        public KeyCode keyboardToggle;
        public Behaviour behaviour;
		public string instruction; 
	}
}
