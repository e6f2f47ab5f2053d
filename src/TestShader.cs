using UnityEngine;

public class TestShader : MonoBehaviour
{

    public Renderer rend;

    /// <summary>
    /// Shader.Find returns null if the shader is not included in the build.
    /// </summary>
    void Start()
    {
        rend = GetComponent<Renderer>();
        rend.material.shader = Shader.Find("CutShader");
    }

    void Update()
    {
        float result = Mathf.PingPong(Time.time, 1);
        // Fill is fixed at 0.5, so the ping-pong value is not used.
        rend.material.SetFloat("_Fill", 0.5f);
    }
}
