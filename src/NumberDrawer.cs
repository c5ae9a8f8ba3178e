/*
 * A number shown by the UILabel on the same object. SetNumber rolls the shown value to the new one
 * over the given seconds (real time); SetNumberRapid shows it at once.
 */
using UnityEngine;

public class NumberDrawer : MonoBehaviour
{
    private UILabel m_label;
    private int m_from;
    private int m_number;
    private float m_time;
    private float m_played;

    private UILabel Label
    {
        get
        {
            if (m_label == null)
            {
                m_label = GetComponent<UILabel>();
                if (m_label == null)
                {
                    m_label = gameObject.AddComponent<UILabel>();
                }
            }
            return m_label;
        }
    }

    public void SetNumber(int number, float time)
    {
        m_from = Shown();
        m_number = number;
        m_time = time;
        m_played = 0f;
        if (time <= 0f)
        {
            SetNumberRapid(number);
        }
    }

    public void SetNumberRapid(int number)
    {
        m_from = number;
        m_number = number;
        m_time = 0f;
        Label.text = number.ToString();
    }

    void Update()
    {
        if (m_time <= 0f)
        {
            return;
        }
        m_played += Time.unscaledDeltaTime;
        float f = Mathf.Clamp01(m_played / m_time);
        Label.text = Mathf.RoundToInt(Mathf.Lerp(m_from, m_number, f)).ToString();
        if (f >= 1f)
        {
            m_time = 0f;
        }
    }

    private int Shown()
    {
        int shown;
        if (int.TryParse(Label.text, out shown))
        {
            return shown;
        }
        return 0;
    }
}
