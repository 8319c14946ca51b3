using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises the spin cap to 100 rad/s, the same figure the motion amount divides by below.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        // Use the up and down arrow keys for accelerating the example car
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Negative x torque is forward here. The motion amount negates x, so forward spin
            // reads positive.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }

        // Compute a fake motion amount that will be passed to the shader for our fake motion blur
        var motionAmount = -m_Rigidbody.angularVelocity.x / 100f;

        // Pass the value to the shader
        if (motionVectorRenderer)
        {
            // Reading Renderer.material gives this renderer its own material copy. A spin of -50
            // rad/s on x gives 0.5, which is clamped to 0.25.
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionAmount, -0.25f, 0.25f));
        }
    }
}
