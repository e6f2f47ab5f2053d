/*
 * Gives this renderer the CutShader shader, then sets _Fill to 0.5 every frame.
 */
using UnityEngine;

public class TestShader : MonoBehaviour
{

    public Renderer rend;

    void Start()
    {
        rend = GetComponent<Renderer>();
        rend.material.shader = Shader.Find("CutShader");
    }

    void Update()
    {
        rend.material.SetFloat("_Fill", 0.5f);
    }
}
