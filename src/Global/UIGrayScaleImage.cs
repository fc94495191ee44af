/*
 * Switches an Image between a grayscale material and its default material, setting the shader
 * float _EffectAmount to the requested level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGrayScaleImage : MonoBehaviour
{
    public Image    m_image;
    public Material m_grayScaleMaterial;

    private int m_effectAmountID;

    void Awake()
    {
        if (m_image == null)
        {
            m_image = GetComponent<Image>();
        }
        m_effectAmountID = Shader.PropertyToID("_EffectAmount");
        if (m_grayScaleMaterial != null)
        {
            // A per-component copy keeps SetFloat from changing the shared material asset used by
            // other images.
            m_grayScaleMaterial = new Material(m_grayScaleMaterial);
        }
    }

    public void SetLevel(float amount)
    {
        if (amount > 0.0f)
        {
            m_image.material = m_grayScaleMaterial;
            m_grayScaleMaterial.SetFloat(m_effectAmountID, amount);
        }
        else
        {
            m_image.material = m_image.defaultMaterial;
        }
    }
}
