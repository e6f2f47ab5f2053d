/*
 * Sets health displays from the ratio of current to maximum health: the fill amount of a UI image,
 * or the shader properties _Width and _Color on a renderer's material.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBarDrawer : MonoBehaviour
{
    public static string HealthBarName = "HealthBar";
    public static string BossHealthBarName = "BossHealthBar";

    public void Draw(Image healthBar, float currentHealth,  float health)
    {
        healthBar.fillAmount = currentHealth / health;
    }

    public void SetShaderParams(Renderer rend, float currentHealth, float health, Color color)
    {
        var width = currentHealth / health;
        rend.material.SetFloat("_Width", width);
        rend.material.SetColor("_Color", color);
    }

    public void SetShaderAlpha(Renderer rend, Color color)
    {
        rend.material.SetColor("_Color", color);
    }
}
