/*
 * Social platform choices: Default, Facebook, Wechat or Twitter.
 */
using UnityEngine;

public enum SocialPlatformEnum
{
    Default,
    Facebook,
    Wechat,
    Twitter,
}
