/*
 * Sets this object's renderer material colour to black once, at start.
 */
using UnityEngine;

public class TextShadow : MonoBehaviour
{


    void Start () 
    {
        GetComponent<Renderer>().material.color = Color.black;
    }
}
