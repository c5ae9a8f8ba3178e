/*
 * Lays out a stage's friend head icons as stacked 3D objects that switch between a tight diagonal
 * pile and a spread layout. SetData instantiates up to seven icon prefabs at their closed offsets,
 * plus one overflow marker. OnClickFirstHead moves the tracked icons between closed and expanded
 * offsets with iTween. ModuleBase gives subclasses an Init hook and a lookup of components by
 * child path.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModuleBase : MonoBehaviour
{
    public virtual void Init()
    {
    }

    /// <summary>
    /// The path is relative to this transform. When no child matches, this returns null instead of
    /// throwing.
    /// </summary>
    public T GetChildComponent<T>(string path) where T : Component
    {
        var child = transform.Find(path);
        if (child == null)
        {
            return default(T);
        }
        return child.GetComponent<T>();
    }
}

public class UIFriendIconList3DModule : ModuleBase
{
    private bool mIsExpand;
    private List<GameObject> mFriendIcons = new List<GameObject>();

    private float zoffset = 0.9f;//高录评审要求Icon做多层排序

    /// <summary>
    /// Makes a bare GameObject holding the module; SetData fills it in later.
    /// </summary>
    public static UIFriendIconList3DModule Create(MonoBehaviour owner)
    {
        var go = new GameObject("Friendlist");
        var module = go.AddComponent<UIFriendIconList3DModule>();
        return module;
    }

    public void SetData(List<FriendData> users, int stage_index)
    {
        for (int index = 0; index < users.Count; index++)
        {
            Vector3 offset = GetIconClosedOffsetByIndex(index);
            // Indexes 0 to 6 get real icons. Index 0 uses its own prefab, and its first child gets
            // a collider and a name that includes the stage number.
            if (index < 7)
            {
                var prefab = Resources.Load(index == 0 ? "UIFriendIconFirst3D" : "UIFriendIcon3D");
                var member_icon_go = GameObject.Instantiate(prefab) as GameObject;
                mFriendIcons.Add(member_icon_go);
                var member_icon_script = member_icon_go.AddComponent<UIFriendIcon3D>();
				// The icon shows loading and receives its texture only with a full login. The user
				// id is looked up in SocialFriends, which must contain it.
				if(LoginManager.Instance.IsFullLogin)
				{
	                member_icon_script.SetToLoading();
	                LoginManager.Instance.SocialFriends[users[index].m_userId].attachIcon(member_icon_script.onFinishLoadIcon);
				}
                member_icon_go.transform.parent = transform;
                if (index == 0)
                {
                    member_icon_go.transform.localPosition = offset;
                    member_icon_go.transform.GetChild(0).gameObject.AddComponent<BoxCollider>();
                    member_icon_go.transform.GetChild(0).gameObject.name = "FirstFriendIcon3D" + stage_index;
                }
                else
                    if (index % 2 == 0)
                    {
                        member_icon_go.transform.localPosition = offset;
                    }
                    else
                    {
                        member_icon_go.transform.localPosition = offset;
                    }
            }
            else
            {
                // At index 7 a single overflow marker is placed and the loop stops, so later users
                // are not shown. The marker is not added to mFriendIcons, so it does not move on
                // expand.
                var prefab = Resources.Load("UIFriendIconMore3D");
                var member_icon_go = GameObject.Instantiate(prefab) as GameObject;
                member_icon_go.transform.parent = transform;
                member_icon_go.transform.localPosition = offset;
                break;
            }
        }
    }

    public void OnClickFirstHead()
    {
        if (mIsExpand)
        {
            CloseIcons();
        }
        else
        {
            ExpandIcons();
        }

        // The flag flips after the move, so the first click expands.
        mIsExpand = !mIsExpand;
    }

    /// <summary>
    /// Index 0 stays at the origin. Odd indexes go along x and even ones go up y, with integer
    /// division before scaling: 3 gives (13, 0, 2.7) and 4 gives (0, 13, 3.6).
    /// </summary>
    public Vector3 GetIconExpandOffsetByIndex(int index)
    {
        float distance = 6.5f;
        if (index == 0)
        {
            return Vector3.zero;
        }
        if (index % 2 == 0)
        {
            return new Vector3(0, index / 2 * distance, index * zoffset);
        }
        else
        {
            return new Vector3((index + 1) / 2 * distance, 0, index * zoffset);
        }
    }

    /// <summary>
    /// Each index adds a small diagonal step; for example, 2 gives (0.6, 0.6, 1.8).
    /// </summary>
    public Vector3 GetIconClosedOffsetByIndex(int index)
    {
        return new Vector3(index * 0.3f, index * 0.3f, index * zoffset);
    }

    private void ExpandIcons()
    {
        for (int index = 0; index < mFriendIcons.Count; index++)
        {
            Vector3 offset = GetIconExpandOffsetByIndex(index);
            // The Vector3 converts to a Vector4 with w of 0, so the matrix applies rotation and
            // scale but no translation. Adding transform.position then places the target in world
            // space.
            Vector3 pos = (Vector3)(transform.localToWorldMatrix * offset);
            iTween.MoveTo(mFriendIcons[index], transform.position + pos, CapsConfig.FacebookIcon3dMoveTime);
        }
    }

    private void CloseIcons()
    {
        for (int index = 0; index < mFriendIcons.Count; index++)
        {
            Vector3 offset = GetIconClosedOffsetByIndex(index);
            Vector3 pos = (Vector3)(transform.localToWorldMatrix * offset);
            iTween.MoveTo(mFriendIcons[index], transform.position + pos, CapsConfig.FacebookIcon3dMoveTime);
        }
    }
}
