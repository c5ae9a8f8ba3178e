/*
 * Loads each named texture from Resources into its UITexture when this object is enabled and
 * clears the reference when it is disabled, so the UITextures point at them only while the object
 * is active.
 */
using UnityEngine;

[System.Serializable]
public class TextureToLoad
{
    public string m_name;
    public UITexture m_texture;

    public void load()
    {
        // A missing resource, or one that is not a Texture2D, leaves mainTexture null.
        Texture2D texture = Resources.Load(m_name) as Texture2D;
        m_texture.mainTexture=texture;
    }

    public void unload()
    {
        m_texture.mainTexture = null;
    }
}

public class LoadTexture : MonoBehaviour {

    public TextureToLoad[] m_textures;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void OnDisable()
    {
        for (int i = 0; i < m_textures.Length; i++)
        {
            m_textures[i].unload();
        }
    }

    void OnEnable()
    {
        for (int i = 0; i < m_textures.Length; i++)
        {
            m_textures[i].load();
        }
    }
}
