/*
 * Holds tunable constants in a ScriptableObject asset, plus serializable combo and character-scale
 * entries. Each *Space property is the far value minus the near value, so the defaults give
 * RotSpace, MoveSpace and ScaleSpace each 50.
 */
using UnityEngine;

[System.Serializable]
public class ComboData
{
	public string m_sound;
	public string m_text;
	public int m_effect;
}

[System.Serializable]
public class CharacterSize
{
	public string m_character;
	public float m_scale;
}

public class Const : ScriptableObject
{
	public float m_flipNear = -300;
	public float m_rotNear = -100;
	public float m_rotFar = -50;
	public float RotSpace
	{
		get { return m_rotFar - m_rotNear; }
	}

	public float m_mapSize = 234;
	public float m_moveNear = -100;
	public float m_moveFar = -50;
	public float MoveSpace
	{
		get { return m_moveFar - m_moveNear; }
	}
	public float m_scaleNear = -100;
	public float m_scaleFar = -50;
	public float m_scaleLimit = 0.3f;
	public float ScaleSpace
	{
		get { return m_scaleFar - m_scaleNear; }
	}

    public float m_loadingScale = 1.5f;

	public ComboData[] m_comobDatas;
	public int m_startMoney = 150;
	public CharacterSize[] m_characterSizes;
}
