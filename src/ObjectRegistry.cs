/*
 * Holds named registers, each a list of prefab variants, and spawns them through static methods.
 * The first asset to run OnEnable becomes the shared instance, and every static call finds a
 * register by name through a hashtable that HashRegister rebuilds when needed. A variant is chosen
 * either at random or by a clamped index. Its prefab name is passed to the ObjectFactory.Prefetch
 * builder chain to produce the spawned object. Some overloads then send the register's
 * variantMessage with a variant id, or add force and torque to its Rigidbody.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class ObjectRegistry : ScriptableObject {

		/// <summary>
		/// Only OnEnable sets this, so every static lookup returns null or nothing until some
		/// registry asset has been enabled.
		/// </summary>
		private static ObjectRegistry _instance;

		[Serializable]
		public class ObjectVariant {
				public GameObject gameObject;
				public int variantId;
				public ObjectVariant(GameObject argGameObject) {
						gameObject = argGameObject;
						// -1 marks a variant with no explicit id, so the Spawn overloads that take
						// an index send that requested index instead.
						variantId = -1;
				}
		}

		[Serializable]
		public class ObjectRegister {
				public string name;
				public ObjectVariant[] variants;

				public GameObject[] gameObjects;
				public int[] variantIds;
				/// <summary>
				/// The two Spawn overloads that take a variant index send this name to the spawned
				/// object; an empty string turns the send off.
				/// </summary>
				public string variantMessage;

				[System.NonSerialized]
				public bool expanded;

				public ObjectRegister(string argName) {
						name = argName;
						variants = null;
				}
				public ObjectVariant GetObject() {
						if (variants == null || variants.Length == 0) return null;
						// The integer overload of Random.Range excludes its upper bound, so the
						// index runs from 0 to Length-1.
						return variants[UnityEngine.Random.Range(0,variants.Length)];
				}
				public ObjectVariant GetObject(int argVariant) {
						if (variants == null || variants.Length == 0) return null;
						// With 3 variants, a request for 7 gives index 2 and a request for -1
						// gives index 0, so any int picks a variant.
						int index = Mathf.Clamp(argVariant, 0, variants.Length-1);
						return variants[index];
				}
				public int GetObjectVariants() {
						if (variants == null) return 0;
						return variants.Length;
				}
				public List<string> GetObjectVariantNames() {
						if (variants == null) return new List<string>();
						List<string> names = new List<string>();
						for (int i = 0; i < variants.Length; ++i) {
								names.Add(variants[i].gameObject.name);
						}
						return names;
				}
		};
		public ObjectRegister[] registers;
		/// <summary>
		/// Maps each register name to its register; HashRegister builds it from the serialized
		/// array.
		/// </summary>
		private Hashtable _registers;
    
		/// <summary>
		/// The Hashtable indexer returns null for a missing key, so an unknown name logs a message
		/// and yields null, which every caller checks.
		/// </summary>
		private static ObjectRegister FindRegister(string argName) {
				if (_instance != null && _instance.registers != null) {
						_instance.HashRegister();
						if (!_instance._registers.Contains(argName)) {
								Debug.Log(argName + " does not exist in the object registry");
						}
						return (ObjectRegister)_instance._registers[argName];
				}
				return null;
		}
    
		public static int GetVariantCount(string argName) {
				ObjectRegister register = FindRegister(argName);
				if (register != null && register.variants != null) { 
						return register.GetObjectVariants();
				}
				return 0;
		}
		public static List<string> GetVariantNames(string argName) {
				ObjectRegister register = FindRegister(argName);
				if (register != null && register.variants != null) { 
						return register.GetObjectVariantNames();
				}
				return new List<string>();
		}

		/// <summary>
		/// Picks a random variant and spawns it by prefab name, with no position, message or
		/// activation step.
		/// </summary>
		public static GameObject Spawn(string argName) {
				ObjectRegister register = FindRegister(argName);
				if (register != null && register.GetObjectVariants() > 0) { 
						GameObject gameObject = register.GetObject().gameObject;
						return ObjectFactory.Prefetch(gameObject.gameObject.name).Spawn().gameObject;
				}
				return null;
		}

		/// <summary>
		/// Returns the prefab asset itself without instantiating it; the index is clamped as in
		/// GetObject.
		/// </summary>
		public static GameObject GetPrefab(string argName, int argVariant) {
				ObjectRegister register = FindRegister(argName);
				if (register != null && register.GetObjectVariants() > 0) { 
						ObjectVariant variant = register.GetObject(argVariant);
						return variant.gameObject;
				}
				return null;
		}
    
		public static GameObject Spawn(string argName, int argVariant) {
				ObjectRegister register = FindRegister(argName);
				if (register != null && register.GetObjectVariants() > 0) {
						ObjectVariant variant = register.GetObject(argVariant);

						GameObject result = null;
						// In play mode the object comes from ObjectFactory; in the editor
						// Instantiate copies the prefab directly.
						if (Application.isPlaying) {
								result = ObjectFactory.Prefetch(variant.gameObject.name).Spawn().gameObject;
						}
						else {
								result = UnityEngine.Object.Instantiate(variant.gameObject);
						}
						if (register.variantMessage != string.Empty) {
								// A variant with id -1 requested as index 2 sends 2; a variant
								// with id 5 sends 5 whatever index was asked for.
								int variantId = variant.variantId < 0 ? argVariant : variant.variantId;
								result.Send(register.variantMessage, variantId);
						}
						if (result == null) {
							Debug.LogFormat("{0} {1} doesn't exist",argName,argVariant);
						}
						else result.SetActive(true);
						return result;
				}    
				return null;
		}

		/// <summary>
		/// Places the variant at the given position with the prefab's own rotation; unlike the
		/// overload above it always goes through ObjectFactory and does not call SetActive.
		/// </summary>
		public static GameObject Spawn(string argName, int argVariant, Vector3 position) {
				ObjectRegister register = FindRegister(argName);
				if (register != null && register.GetObjectVariants() > 0) {
						ObjectVariant variant = register.GetObject(argVariant);
						GameObject result = ObjectFactory.Prefetch(variant.gameObject.name)
								.Position(position).Rotation(variant.gameObject.transform.rotation).Spawn().gameObject;
						if (register.variantMessage != string.Empty) {
								int variantId = variant.variantId < 0 ? argVariant : variant.variantId;
								result.Send(register.variantMessage, variantId);
						}
						return result;
				}    
				return null;
		}

		/// <summary>
		/// Random variant at the given position, keeping the prefab's rotation; no variant message
		/// is sent.
		/// </summary>
		public static GameObject Spawn(string argName, Vector3 argPosition) {
				ObjectRegister register = FindRegister(argName);
				if (register != null && register.GetObjectVariants() > 0) {
					GameObject variant = register.GetObject().gameObject;
					return ObjectFactory.Prefetch(variant.gameObject.name)
						.Position(argPosition).Rotation(variant.transform.rotation).Spawn().gameObject;
				}
				return null;
		}
		public static GameObject Spawn(string argName, Vector3 argPosition, Quaternion argRotation) {
				ObjectRegister register = FindRegister(argName);
				if (register != null && register.GetObjectVariants() > 0) {
						return ObjectFactory.Prefetch(register.GetObject().gameObject.name)
								.Position(argPosition).Rotation(argRotation).Spawn().gameObject;
				}
				return null;
		}
		/// <summary>
		/// The force is added with the default ForceMode only when a Rigidbody is present;
		/// otherwise the object is returned without it.
		/// </summary>
		public static GameObject Spawn(string argName, Vector3 argPosition, Quaternion argRotation, Vector3 argForce) {
				ObjectRegister register = FindRegister(argName);
				if (register != null && register.GetObjectVariants() > 0) {
						GameObject result = ObjectFactory.Prefetch(register.GetObject().gameObject.name).Position(argPosition).Rotation(argRotation).Spawn().gameObject;
						if (result.GetComponent<Rigidbody>() != null) {
								result.GetComponent<Rigidbody>().AddForce(argForce);
						}
						return result;
				}
				return null;
		}
		/// <summary>
		/// Same as the force overload, but torque is added alongside the force, and only when a
		/// Rigidbody is present.
		/// </summary>
		public static GameObject Spawn(string argName, Vector3 argPosition, Quaternion argRotation, Vector3 argForce, Vector3 argTorque) {
				ObjectRegister register = FindRegister(argName);
				if (register != null && register.GetObjectVariants() > 0) {
						GameObject result = ObjectFactory.Prefetch(register.GetObject().gameObject.name).Position(argPosition).Rotation(argRotation).Spawn().gameObject;
						if (result.GetComponent<Rigidbody>() != null) {
								result.GetComponent<Rigidbody>().AddForce(argForce);
								result.GetComponent<Rigidbody>().AddTorque(argTorque);
						}
						return result;
				}
				return null;
		}

		/// <summary>
		/// Instantiates each variant once and destroys the copy after 0.1 seconds; variants with a
		/// null prefab are logged and skipped.
		/// </summary>
		public static void Precache() {
				foreach (ObjectRegister register in _instance.registers) {
						foreach (ObjectVariant variant in register.variants) {
								if (variant.gameObject == null) {
										Debug.LogWarning(register.name + " has null gameObjects, consider deletion", _instance);
										continue;
								}
								GameObject go = Instantiate(variant.gameObject);
								Destroy(go, 0.1f);
						}
				}
		}

		/// <summary>
		/// Only the first enabled asset is stored; later assets still build their own table, but
		/// static calls never reach them.
		/// </summary>
		void OnEnable() {
				if (_instance == null) _instance = this;
				HashRegister();
		}
		void HashRegister() {
				// Skips the rebuild when there are no registers, or when the table exists and its
				// count matches the array length; a table whose count differs is rebuilt.
				if (_registers != null && _registers.Count == registers.Length || registers == null) return;
				_registers = new Hashtable();
				foreach (ObjectRegister register in registers) {
						// Duplicate names keep the first register in array order, and later ones
						// are not reachable by name.
						if (_registers.Contains(register.name)) continue;
						_registers.Add(register.name, register);
				}
		}
}
