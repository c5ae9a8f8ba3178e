/*
 * Account actions: log in, bind, log out, change or force.
 */
using UnityEngine;

public enum LoginAction
{
	login,
	bind,
	logout,
	change,
	force,
}
