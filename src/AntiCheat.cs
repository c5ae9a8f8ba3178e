/*
 * Keeps an integer alongside two derived check copies, its bitwise complement and a copy masked by
 * a constant. Each read falls back to default plus offset if either copy no longer matches the
 * value. toList and fromArrayList carry the state as a five-element list for storage.
 */
using System.Collections;

/// <summary>
/// check global value is cheated, if cheated, value = default + offset;
/// </summary>
public class AntiCheat
{
    private int m_checkValue;
    private int m_value;
    private int m_checkValue1;
    private int m_offset;
    private int m_default;

    public AntiCheat(int defaultValue = 0)
    {
        m_default = defaultValue;
        RealValue = m_default;
        m_offset = 0;
    }
    public AntiCheat(int defaultValue, int offset)
    {
        m_default = defaultValue;
        RealValue = m_default;
        m_offset = offset;
    }

    public ArrayList toList()
    {
        return new ArrayList() {m_checkValue,
                            m_value,
                            m_checkValue1,
                            m_default,
                            m_offset};
    }

    public void fromArrayList(ArrayList l)
    {
        // Only the value, default and offset are read back; both check copies are recomputed from
        // the value rather than taken from indexes 0 and 2.
        m_value = (int)l[1];
        m_checkValue = ~m_value;
        m_checkValue1 = m_value & 0x12345678;

        m_default = (int)l[3];
        m_offset = (int)l[4];
    }

    public int RealValue
    {
        get
        {
            if (~m_checkValue != m_value)
            {
                return m_default + m_offset;
            }
            if (m_checkValue1 != (m_value & 0x12345678))
            {
                return m_default + m_offset;
            }
            return m_value;
        }
        set
        {
            m_value = value;
            m_checkValue = ~m_value;
            m_checkValue1 = m_value & 0x12345678;
        }
    }
}
