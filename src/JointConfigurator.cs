/*
 * Drives the spring, damper and maximum force of many physics joints from three shared values,
 * with each group of joints scaling them by its own multipliers. Groups are JointDefinition
 * entries in _jointDefinitions. They are filled from the editor context menu, either as one entry
 * per joint or as one entry holding every joint not yet listed. JointDefinition.UpdateJoint reads
 * the configurator's private values and writes them into hinge springs or configurable-joint
 * angular drives. Nothing in this class calls it, so the caller decides when values are pushed.
 */
using System.Collections.Generic;
using UnityEngine;

public class JointConfigurator : MonoBehaviour
{

    [System.Serializable]
    public class JointDefinition
    {
        public List<Joint> joints;
        public bool enabled = true;

        [Range(0, 10)]
        public float springMultiplier = 1f;
        [Range(0, 10)]
        public float damperMultiplier = 1f;
        [Range(0, 10)]
        public float maxForceMultiplier = 1f;

        /// <summary>
        /// Starts a group with a single joint. The multipliers are set to 1, so the joint gets the
        /// configurator's values unscaled.
        /// </summary>
        public JointDefinition(Joint joint)
        {
            joints = new List<Joint>
            {
                joint
            };
            this.enabled = true;
            this.springMultiplier = 1f;
            this.damperMultiplier = 1f;
            this.maxForceMultiplier = 1f;
        }

        public JointDefinition(List<Joint> joints)
        {
            // Copies the caller's list, so later changes to that list do not change this group.
            this.joints = new List<Joint>(joints.ToArray());
            this.enabled = true;
            this.springMultiplier = 1f;
            this.damperMultiplier = 1f;
            this.maxForceMultiplier = 1f;
        }

        public void UpdateJoint(JointConfigurator config)
        {
            foreach (Joint joint in joints)
            {
                UpdateJoint(joint, config);
            }
        }

        /// <summary>
        /// A disabled group returns before touching the joint, which keeps its last values. Joints
        /// that are neither hinge nor configurable are left unchanged.
        /// </summary>
        public void UpdateJoint(Joint joint, JointConfigurator config)
        {
            if (!enabled)
            {
                return;
            }
            if (joint is HingeJoint)
            {
                UpdateHingeJoint(joint as HingeJoint, config);
            }
            if (joint is ConfigurableJoint)
            {
                UpdateConfigurableJoint(joint as ConfigurableJoint, config);
            }
        }

        void UpdateHingeJoint(HingeJoint joint, JointConfigurator config)
        {
            // JointSpring is a struct, so it is read out, edited and assigned back; the joint only
            // picks up the change on that final assignment. Example: _spring 3 with
            // springMultiplier 2 gives a spring of 6.
            JointSpring spring = joint.spring;
            spring.spring = config._spring * springMultiplier;
            spring.damper = config._damper * damperMultiplier;
            joint.spring = spring;
        }

        void UpdateConfigurableJoint(ConfigurableJoint joint, JointConfigurator config)
        {
            // Both angular drives, X and the shared Y/Z one, get the same values, each through its
            // own read, edit and write-back. With the default _maxForce of 500 and
            // maxForceMultiplier 0.5, maximumForce becomes 250.
            JointDrive drive = joint.angularXDrive;
            drive.positionSpring = config._spring * springMultiplier;
            drive.positionDamper = config._damper * damperMultiplier;
            drive.maximumForce = config._maxForce * maxForceMultiplier;
            joint.angularXDrive = drive;

            drive = joint.angularYZDrive;
            drive.positionSpring = config._spring * springMultiplier;
            drive.positionDamper = config._damper * damperMultiplier;
            drive.maximumForce = config._maxForce * maxForceMultiplier;
            joint.angularYZDrive = drive;
        }
    }

    [SerializeField]
    List<JointDefinition> _jointDefinitions;

    /// <summary>
    /// Base values shared by every definition; each definition multiplies them by its own
    /// multipliers.
    /// </summary>
    [InspectorNote("Joint Values")]
    [SerializeField]
    private float _spring = 3f;
    [SerializeField]
    private float _damper = 3f;
    [SerializeField]
    private float _maxForce = 500f;

    [ContextMenu("Pull Joints")]
    void PullJoints()
    {
        // Collects joints on this object and all children, inactive ones included, then drops any
        // joint already held by a definition so a repeated pull adds no duplicates.
        List<Joint> joints = new List<Joint>();
        GetComponentsInChildren(true, joints);

        joints.RemoveAll(joint => {
            // TrueForAll is true when no definition contains the joint, so the negation removes
            // exactly the joints already listed.
            return ! _jointDefinitions.TrueForAll(j => !j.joints.Contains(joint));
        });

        foreach (Joint joint in joints)
        {
            _jointDefinitions.Add(new JointDefinition(joint));
        }
    }

    [ContextMenu("Pull Joints Compound")]
    void PullJointsCompount()
    {
        List<Joint> joints = new List<Joint>();
        GetComponentsInChildren(true, joints);

        joints.RemoveAll(joint => {
            return !_jointDefinitions.TrueForAll(j => !j.joints.Contains(joint));
        });

        // All newly found joints go into one shared definition; if none are new, an empty
        // definition is still added.
        _jointDefinitions.Add(new JointDefinition(joints));
    }
}
