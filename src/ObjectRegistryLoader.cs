/*
 * Holds a reference to an object registry; it has no behaviour of its own.
 */
using UnityEngine;

public class ObjectRegistryLoader : MonoBehaviour
{
  public ObjectRegistry registry;
}
