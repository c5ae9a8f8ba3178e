/*
 * Picks the key for a user lookup: login name, email or phone number.
 */
using UnityEngine;

public enum QueryUserTag
{
	LoginName,
	Email,
	PhoneNumber
}
