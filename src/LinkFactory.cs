/*
 * Global object holding inspector-set name and URL pairs; OpenLink opens the URL of the first Link
 * whose name matches exactly and does nothing when none does.
 */
using System.Collections.Generic;
using QualaTorUnitySDK.GlobalObjects;
using UnityEngine;

public class LinkFactory : GlobalObject<LinkFactory>
{
    [SerializeField]
    private List<Link> _links = new List<Link>();

    public static void OpenLink(string name)
    {
        Link link = Instance._links.Find(l => l.name == name);
        if(link != null)
        {
            Application.OpenURL(link.url);
        }
    }

    [System.Serializable]
    public class Link
    {
        public string name;
        public string url;
    }

    void OnApplicationQuit()
    {
        Destroy(gameObject);
    }
}
