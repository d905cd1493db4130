/*
 * On Awake, when the flag is set and a prototype name is given, spawns that prototype as a child
 * of this object at local identity.
 */
using UnityEngine;

public class ObjectFactorySpawner : MonoBehaviour
{
  [ObjectFactoryReference]
  public string objectFactoryPrototype;

  public bool spawnOnAwake = false;

  void Awake()
  {
    if(spawnOnAwake && !string.IsNullOrEmpty(objectFactoryPrototype))
    {
      ObjectFactory.Prefetch(objectFactoryPrototype)
          .Parent(transform)
          .LocalIdentity()
          .Spawn();
    }
  }
}
