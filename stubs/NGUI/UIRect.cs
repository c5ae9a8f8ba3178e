// Stand-in for NGUI (Tasharen UI kit): UIRect.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}
