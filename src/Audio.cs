using System;
using UnityEngine;

public enum AudioSubItemType
{
	Clip,
	Item
}

public enum AudioPickSubItemMode
	{
	Disabled,           // Can't play this sub item
	Random,             // Play a sub item at random
	RandomNotSameTwice, // Play a sub item at random, but not the same sub item twice in a row
	Sequence,           // Play sub items one after another, starting in order at 0
    SequenceWithRandomStart,  //play sub itmes one after another, start at rendom order
    AllSimultaneously,        // Play all sub items at the same time
    TwoSimultaneously,        // Play two sub items at the same time
    StartLoopSequenceWithFirst

}

public enum AudioEnum
{
	Audio_None,
Audio_Reserved1,
Audio_Drop,
Audio_Eat,
Audio_Reserved2,
Audio_Plus6Eat,
Audio_Reserved3,
Audio_Reserved4,
Audio_itemBirth,
Audio_Jelly,
Audio_Line1,
Audio_Reserved5,
Audio_Reserved6,
Audio_Reserved7,
Audio_Only5StepLeft,
Audio_Only15SecLeft,
Audio_StepEnd,
Audio_TimeEnd,
Audio_EatNut,
Audio_Reserved8,
Audio_Combo1,
Audio_Combo2,
Audio_Combo3,
Audio_Combo4,
Audio_Combo5,
Audio_Combo6,
Audio_Combo7,
Audio_Combo8,
};

[Serializable]
public partial class AudioSubItem
{
    public AudioSubItemType m_type;
    public AudioItem m_item;
    public AudioClip m_clip;
	
	[HideInInspector]
	public AudioClip[] m_clips;
    public AudioController m_AudioController
    {
        get { return AudioController.Instance; }
    }

    AudioPickSubItemMode pickSubItemMode
    {
        get { return Audio.Instance.m_pickSubItemMode; }
    }

    void Play()
    {
        if (m_type == AudioSubItemType.Clip)
            m_AudioController.PlayClip(m_clip);
        else
            m_AudioController.PlayItem(m_item);
        Audio.Instance.previousPlayedSubItemIndex = m_registeredIndex;
    }
    public void StartPlay()
    {
        Play();
    }
    

    

    int m_registeredIndex = -1;
    public void Register(int subItemIndex)
    {
        m_registeredIndex = subItemIndex;
    }

    public static AudioSubItem Get(int index)
    {
        return Audio.Instance.m_subItems[index];
    }

    
}
