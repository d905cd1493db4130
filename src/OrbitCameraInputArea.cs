/*
 * Each frame sizes the orbit camera's input rectangle from the screen origin to this object's
 * projected point, its height being Screen.height minus that point's screen y.
 */
using UnityEngine;

public class OrbitCameraInputArea : MonoBehaviour 
{
  public OrbitCamera orbitCamera;
  public Camera gameCamera;
    
  void Update () 
  {
    Vector3 screenPoint = gameCamera.WorldToScreenPoint(transform.position);
    orbitCamera.activeInputRectangle = new Rect(0,0,screenPoint.x,Screen.height - screenPoint.y);
  }
}
