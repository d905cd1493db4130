/*
 * Holds editor-assigned references for the menu: a list of screen objects and four MenuScreen
 * groups. Each group pairs a root object with separate object lists for in-session and
 * out-of-session states. Only data is declared here, and ExecuteInEditMode makes the component run
 * in the editor as well.
 */
using UnityEngine;
using System.Collections.Generic;

using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class MenuHandler : MonoBehaviour
{
    public List<GameObject> screens;

    [System.Serializable]
    public class MenuScreen
    {
        public GameObject gameObject;
        public List<GameObject> gameInSession;
        public List<GameObject> gameOutOfSession;
    }

    public MenuScreen mainMenu;
    public MenuScreen options;
    public MenuScreen customize;
    public MenuScreen levelSelect;
}
