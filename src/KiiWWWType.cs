/*
 * Lists request kinds: registering, looking up a user by account, email or token, and creating,
 * querying, adding or editing buckets.
 */
using UnityEngine;

public enum KiiWWWType
{
	Register,
	GetUserByAccount,
	GetUserByEmail,
	GetUserByToken,
	CreateApplicationBucket,
	CreateGroupBucket,
	CreateUserBucket,
	QueryApplicationBucket,
	QueryGroupBucket,
	QueryUserBucket,
	AddApplicationBucket,
	AddGroupBucket,
	AddUserBucket,
	EditApplicationBucket,
	EditGroupBucket,
	EditUserBucket


}
