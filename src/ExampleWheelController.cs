/*
 * Spins a rigidbody wheel about its local X axis while the up or down arrow key is held, and
 * passes its clamped spin rate to a material as a motion amount.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    private static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    private Rigidbody m_Rigidbody;
    public float acceleration;
    public Renderer motionVectorRenderer;

    private void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises the angular speed cap so the wheel can spin well past the physics default.
        m_Rigidbody.maxAngularVelocity = 100;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1, 0, 0) * acceleration, ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1, 0, 0) * acceleration, ForceMode.Acceleration);
        }

        // Scales the X angular velocity by 1/100 and flips its sign, so -20 rad/s gives 0.2, which
        // the clamp below keeps within ±0.25.
        var _MotionAmount = -(m_Rigidbody.angularVelocity.x / 100);

        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(_MotionAmount, -0.25f, 0.25f));
        }
    }
}
