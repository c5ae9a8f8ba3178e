/*
 * Top-level app screens: login screen, map and game, numbered 0 to 2.
 */
using UnityEngine;


public enum TAppFlow
{
	LoginScreen,
	Map,
	Game,

}
