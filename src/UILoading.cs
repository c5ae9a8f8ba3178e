/*
 * Loading screen with two modes. The copy inside the loading scene shows itself in Awake using the
 * static m_currentTexture left by the previous screen. Any other copy registers as Instance and
 * starts hidden. Static fields carry the tip texture and the loading text and icon across scenes.
 * Update copies that text and icon onto both the label and its mirror every frame. show fades the
 * screen in and hide fades it out.
 */
using UnityEngine;
using System.Collections.Generic;


public class UILoading : MonoBehaviour
{

    public TweenAlpha[] m_tween;
    public Transform m_fatherAnchor;
    public GameObject m_bg;
    public GameObject m_tutorial;

    public bool m_isLoadingScene = false;
    public UILabel m_loadingText;
    public UILabel m_loadingTextMirror;
    public UISprite m_loadingIcon;
    public UISprite m_loadingIconMirror;

    static UILoading m_instance;
    public List<string> m_textures = new List<string>();
    public static string m_currentTexture;
    public static int m_tipLevel = -1;
    bool m_isShow = false;

    public static string m_loadingString;
    public static string m_loadingIconString;

    public static UILoading Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        if (m_isLoadingScene)
        {
            // The tip icon is shown only when an earlier show left a non-empty m_currentTexture;
            // otherwise the plain background is used.
            show(true, !string.IsNullOrEmpty(m_currentTexture), false);
        }
        else
        {
            m_instance = this;
            gameObject.SetActive(false);
        }
        if (PayVerification.IsEnable())
        {
            // When PayVerification is enabled, the "Hint_Facebook" entry is removed from the
            // texture list.
            m_textures.Remove("Hint_Facebook");
        }
    }

    void OnDestroy()
    {
        if (!m_isLoadingScene)
        {
            m_instance = null;
        }
    }

    void Update()
    {
        m_loadingText.text = m_loadingString;
        m_loadingTextMirror.text = m_loadingString;
        m_loadingIcon.spriteName = m_loadingIconString;
        m_loadingIcon.MakePixelPerfect();
        m_loadingIconMirror.spriteName = m_loadingIconString;
        m_loadingIconMirror.MakePixelPerfect();
    }


    /// <summary>
    /// The prefab is loaded from Resources by path, instantiated under father, and reset to zero
    /// local position and unit scale.
    /// </summary>
    public static void setIcon(string pre,Transform father)
    {
        GameObject prefab = Resources.Load<GameObject>(pre);
        prefab = Instantiate(prefab) as GameObject;
        prefab.transform.parent = father;
        prefab.transform.localPosition = Vector3.zero;
        prefab.transform.localScale = Vector3.one;
    }

    public void hide()
    {
        // Hiding only fades alpha from 1 to 0; the game object stays active.
        m_isShow = false;
        for (int i = 0; i < m_tween.Length; i++)
        {
            m_tween[i].from = 1;
            m_tween[i].to = 0;
            m_tween[i].ResetToBeginning();
            m_tween[i].Play(true);
        }
    }
    public void show(bool isBefore, bool hasIcon = true, bool random = true)
    {
        m_isShow = true;
        gameObject.SetActive(true);
        m_bg.SetActive(!hasIcon);
        m_tutorial.SetActive(hasIcon);
        if (hasIcon)
        {
            if (!m_isLoadingScene)
            {
                // Before a stage the tip is chosen by AvailabeStageCount; after a stage, by
                // CurStageNum.
                int level = GlobalVars.AvailabeStageCount;
                if (!isBefore)
                {
                    level = GlobalVars.CurStageNum;
                }
                // Outside the loading scene the tip is picked here and stored statically for the
                // loading scene to reuse.
                m_currentTexture = DataManager.Instance.getTip(level, isBefore);
            }
            setIcon(m_currentTexture, m_fatherAnchor);
        }
        else
        {
            // Clearing the texture makes the next loading scene show the background instead of a
            // tip.
            m_currentTexture = string.Empty;
        }
       
        for (int i = 0; i < m_tween.Length; i++)
        {
            // The loading scene copy starts at alpha 1 so it appears without a fade-in; other
            // copies fade in from 0.
            m_tween[i].from = m_isLoadingScene ? 1 : 0;
            m_tween[i].to = 1;
            m_tween[i].ResetToBeginning();
            m_tween[i].Play(true);
        }
    }
}
