using UnityEngine;

/// <summary>
/// A 3D quad showing one sprite of the map atlas. The scale is the quad's local scale; with
/// Tinting.Constant the colour is applied to the renderer's material.
/// </summary>
public class MeshAtlas : MonoBehaviour
{
    public string m_spriteName = string.Empty;
    public Tinting colorTintState = Tinting.None;
    private Color m_color = Color.white;

    public string spriteName
    {
        get
        {
            return m_spriteName;
        }
        set
        {
            m_spriteName = value;
        }
    }

    public Vector3 scale
    {
        get
        {
            return transform.localScale;
        }
        set
        {
            transform.localScale = value;
        }
    }

    public Color color
    {
        get
        {
            return m_color;
        }
        set
        {
            m_color = value;
            Renderer render = GetComponent<Renderer>();
            if (colorTintState == Tinting.Constant && render != null)
            {
                render.material.SetColor("_Color", m_color);
            }
        }
    }
}
