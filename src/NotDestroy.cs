/*
 * Keeps its game object alive across scene loads.
 */
using UnityEngine;


public class NotDestroy : MonoBehaviour
{
	void	Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
