/*
 * 
 * Stores base data for transforms, rigidbodies and joints.
 * 
 */

using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Records each child Rigidbody's local pose and kinematic flag on Awake. It puts the bodies back
/// into that pose on enable, on spawn and on every season-change message.
/// </summary>
public class RigidbodyStorage : MonoBehaviour, ISpawnable {
    /// <summary>
    /// When true, Store.Reset leaves bodies that are kinematic at reset time untouched, including
    /// their pose.
    /// </summary>
    public bool ignoreKinematic = true;

    [System.Serializable]
    public class Store {
        public Transform transform;
        public Rigidbody rigidbody;
        public Vector3 localPosition;
        public Quaternion localRotation;

        /// <summary>
        /// Kinematic flag at capture time; SetKinematic never changes bodies that were kinematic
        /// when captured.
        /// </summary>
        public bool isKinematic = false;


        public Store(Rigidbody rigidbody) {
            this.transform = rigidbody.transform;
            this.rigidbody = rigidbody;
            this.localPosition = transform.localPosition;
            this.localRotation = transform.localRotation;

            this.isKinematic = rigidbody.isKinematic;
        }

        /// <param name="storage">Storage that decides whether to ignore kinematic Rigidbodies</param>
        public void Reset(RigidbodyStorage storage) {
            if(this.rigidbody.isKinematic && storage.ignoreKinematic) return;

            this.transform.localPosition = this.localPosition;
            this.transform.localRotation = this.localRotation;

            // Kinematic bodies only get their pose restored; velocities are zeroed and the body
            // put to sleep only for dynamic ones.
            if(!this.rigidbody.isKinematic) {
                this.rigidbody.velocity = Vector3.zero;
                this.rigidbody.angularVelocity = Vector3.zero;
                this.rigidbody.Sleep();
            }
        }

        public void SetKinematic(bool isKinematic) {
            // Toggling affects only bodies that were dynamic when captured, so originally
            // kinematic bodies keep their flag.
            if(this.isKinematic) return;
            this.rigidbody.isKinematic = isKinematic;
        }

        public void ClearVelocities() {
            if(!this.rigidbody.isKinematic) {
                this.rigidbody.velocity = Vector3.zero;
                this.rigidbody.angularVelocity = Vector3.zero;
                this.rigidbody.Sleep();
            }
        }
    }

    public List<Joint> joints;

    public List<Store> stores;

    /// <summary>
    /// Captures the hierarchy to check that it has any Rigidbody. With none, the component removes
    /// itself at once and returns false; otherwise the captured lists are dropped and it returns
    /// true.
    /// </summary>
    public bool Valid() {
        StoreRigidBodies();

        if(stores == null || stores.Count == 0) {
            DestroyImmediate(this);
            return false;
        }

        stores = null;
        joints = null;

        return true;
    }


    void Awake() {
        StoreRigidBodies();
    }


    void OnEnable() {
        ResetRigidBodies();
        Messenger.AddListener<MessageSetSeason>(HandleSetSeason);
    }


    void OnDisable() {
        Messenger.RemoveListener<MessageSetSeason>(HandleSetSeason);
    }

    public void OnRecycle() {

    }

    public void OnSpawn() {
        ResetRigidBodies();
    }


    private void HandleSetSeason(MessageSetSeason season) {
        ResetRigidBodies();
    }


    private void ResetRigidBodies() {
        // Each joint's connected body is saved and cleared before poses are written, then restored
        // afterwards from this dictionary keyed by joint.
        Dictionary<Joint, Rigidbody> connectedBodies = new Dictionary<Joint, Rigidbody>();

        joints.ForEach((Joint j) => {
                connectedBodies.Add(j, j.connectedBody);
                j.connectedBody = null;
        });

        stores.ForEach((Store s) => {
            s.Reset(this);
        });

        joints.ForEach((Joint j) => {
            j.connectedBody = connectedBodies[j];
        });

        // Velocities are zeroed once the joints are reattached, and again in the callbacks
        // scheduled with SelneVio.NextThinkFixed using 1 and 2.
        stores.ForEach((Store s) => {
            s.ClearVelocities();
        });

        SelneVio.NextThinkFixed(1, () => {
            stores.ForEach((Store s) => {
                s.ClearVelocities();
            });
        });

        SelneVio.NextThinkFixed(2, () => {
            stores.ForEach((Store s) => {
                s.ClearVelocities();
            });
        });
    }



    private void StoreRigidBodies() {
        // Passing true includes inactive children, so disabled bodies and joints are captured too;
        // both lists are rebuilt from scratch on every call.
        var rigidBodies = GetComponentsInChildren<Rigidbody>(true);

        stores = new List<Store>();
        joints = new List<Joint>(GetComponentsInChildren<Joint>(true));

        foreach(Rigidbody rigidBody in rigidBodies) {
            stores.Add(new Store(rigidBody));
        }
    }
}
