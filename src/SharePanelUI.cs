/*
 * Shows social share prompts after a stage is completed. tryToShow hides both tweens and starts
 * startToShow. That coroutine first shows the bottom ranking strip when the player scores below at
 * most two of their friends. It then may show a story popup: it masks input, waits m_waitTime, and
 * spins until closeStory clears m_block. Last comes a friend-overtake popup. The show methods fill
 * m_shareText and m_shareBottomText, and the share click handlers send that text. Each handler's
 * success callback hides the matching panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SharePanelUI : MonoBehaviour
{
    /// <summary>
    /// m_bottomTween animates the ranking strip, while m_tween animates the single popup that
    /// showStory and showFriend both reuse.
    /// </summary>
    public ShowSimpleUIEffect m_bottomTween;
    public ShowSimpleUIEffect m_tween;

    public UITexture[] m_friendsIcons;
    public GameObject m_mask;
    public UILabel m_bottomText;

    public UITexture m_selfIcon;
    public UITexture m_friendIcon;
    public GameObject m_friendBoard;
    public GameObject m_storyBoard;
    public UILabel m_text;
    /// <summary>
    /// Delay before the story or friend popup appears; one run of startToShow waits it at most
    /// once.
    /// </summary>
    public float m_waitTime;

    private string m_shareText;
    private string m_shareBottomText;
    /// <summary>
    /// startToShow sets this while the story popup is open and polls it each frame; only
    /// closeStory's hide callback clears it, which releases the coroutine.
    /// </summary>
    private bool m_block;

    void Awake()
    {
    }

    void onGetMyHeadPhoto(Texture2D tex)
    {
        this.m_selfIcon.mainTexture = tex;
    }

    void onGetFriendsHeadPhoto(Texture2D tex)
    {
        this.m_friendIcon.mainTexture = tex;
    }

    public void hideAll()
    {
        m_tween.gameObject.SetActive(false);
        m_bottomTween.gameObject.SetActive(false);
        this.m_mask.SetActive(false);
    }

    public void tryToShow()
    {
        // Both panels are switched off before the coroutine decides again, so a panel left from an
        // earlier call does not stay on screen.
        this.m_bottomTween.gameObject.SetActive(false);
        m_tween.gameObject.SetActive(false);
        StartCoroutine(startToShow());
    }

    IEnumerator startToShow()
    {
        // Uses the same CurStageNum - 1 index that canShowBottom uses for each friend's
        // m_levelDict, so the list and the scores refer to one stage.
        List<SocialUser> l = LoginManager.Instance.getFriendsInLevel(GlobalVars.CurStageNum - 1);
        if (canShowBottom(l))
        {
            showBottom(l);
        }

        // Records whether the m_waitTime delay already ran, so a friend popup that follows a story
        // popup appears without a second delay.
        bool hasWait = false;
        if (canShowStory())
        {
            this.m_mask.gameObject.SetActive(true);

            hasWait = true;
            yield return new WaitForSeconds(this.m_waitTime);

            showStory();

            m_block = true;
            // Waits frame by frame until the story popup has fully hidden, either from a close
            // click or from a successful share through onShareFinish.
            while (m_block)
            {
                yield return null;
            }
        }

        if (canShowFriend())
        {
            this.m_mask.gameObject.SetActive(true);
            if (!hasWait)
            {
                yield return new WaitForSeconds(this.m_waitTime);
            }
            showFriend();
        }

        // The mask is cleared whichever popups were shown, including when none were.
        this.m_mask.gameObject.SetActive(false);
    }

    public void closeStory()
    {
        // m_block is cleared only after the hide effect finishes, so the friend popup never opens
        // over a story popup that is still animating out.
        m_tween.HideEffect(() => {
            m_tween.gameObject.SetActive(false);
            m_block = false;
        });
    }

    /// <summary>
    /// setCheckRank updates LastCheckRank on every call, so this returns true only when the rank
    /// number dropped since the previous check, for example from 3 to 1. A second call right after
    /// would compare against the rank it just stored.
    /// </summary>
    bool canShowFriend()
    {
        if (LoginManager.Instance.getFriendCount() <= 0)
        {
            return false;
        }

        int lastRank = LoginManager.Instance.LastCheckRank;
        LoginManager.Instance.setCheckRank();
        if (lastRank > LoginManager.Instance.LastCheckRank)
        {
            return true;
        }

        return false;
    }

    bool canShowStory()
    {
        // When more stages are available than the current stage number, meaning the player is
        // replaying an earlier stage, the story is skipped.
        if(GlobalVars.AvailabeStageCount > GlobalVars.CurStageNum)
        {
            return false;
        }
        return LoginManager.Instance.IsFullLogin
            && GlobalVars.CurStageNum > 2
            && GlobalVars.CurStageData.IsStoryStage == 1
            && GlobalVars.m_unlockData.m_useage != UnlockUseage.item;
    }

    /// <summary>
    /// Requires at least four friends and no more than two with a higher score on this stage. It
    /// also writes each friend's stage score into m_sortValue, which showBottom's sort relies on,
    /// so it must run first. Example: friends 900, 800, 700, 100 against a self score of 750 gives
    /// two higher, so it returns true.
    /// </summary>
    bool canShowBottom(List<SocialUser> l)
    {
        if (l.Count <= 3)
        {
            return false;
        }
        int count = 0;
        int modeId = GlobalVars.CurStageNum - 1;
        int selfScore = GameLogic.Singleton.GetScore();
        for (int i = 0; i < l.Count; i++)
        {
            l[i].m_sortValue = l[i].m_levelDict[modeId].m_score;
            if (l[i].m_sortValue > selfScore)
            {
                count++;
                if (count > 2)
                {
                    return false;
                }
            }
        }
        return true;
    }

    int sortSocialUser(SocialUser s1, SocialUser s2)
    {
        // Higher m_sortValue sorts first, giving descending score order.
        return s2.m_sortValue - s1.m_sortValue;
    }

    void showStory()
    {
        m_storyBoard.SetActive(true);
        m_friendBoard.SetActive(false);

        m_selfIcon.mainTexture = LoginManager.Instance.SelfIcon;
        m_text.text = Localization.Get("SocialShareStory");

        m_shareText = Localization.Get("SocialShareRankNotFirst");
        m_tween.gameObject.SetActive(true);
        m_tween.ShowEffect();
    }

    void showFriend()
    {
        m_storyBoard.SetActive(false);
        m_friendBoard.SetActive(true);

        m_selfIcon.mainTexture = LoginManager.Instance.SelfIcon;

        // Takes the friend at position LastCheckRank, the rank canShowFriend just stored, then
        // looks that friend up by id to get the icon and name.
        string key = LoginManager.Instance.m_kiiFriends[LoginManager.Instance.LastCheckRank].m_userId;
        SocialUser u = LoginManager.Instance.getFriendByID(key);

        m_friendIcon.mainTexture = u.Icon;

        key = Localization.Get("SocialShareRankFirst");
        key = string.Format(key, u.Name);
        
        m_shareText = Localization.Get("SocialShareFirstInFriends");
        m_shareText = string.Format(m_shareText, u.Name);
        m_text.text = key;
        m_tween.gameObject.SetActive(true);
        m_tween.ShowEffect();
    }

    /// <summary>
    /// After the descending sort, index counts the friends scoring above the player, which is the
    /// player's zero-based place. The icon loop copies friends in order. At slot index it puts the
    /// player's icon and steps fi back, so the next slot continues from the same friend. Example:
    /// index 2 with four slots shows l[0], l[1], self, l[2].
    /// </summary>
    void showBottom(List<SocialUser> l)
    {
        l.Sort(new System.Comparison<SocialUser>(sortSocialUser));
        int index = 0;
        int selfScore = GameLogic.Singleton.GetScore();
        while (l[index].m_sortValue > selfScore)
        {
            index++;
        }

        int i = 0;
        int fi = 0;
        while (i < m_friendsIcons.Length)
        {
            if (i == index)
            {
                m_friendsIcons[i].mainTexture = LoginManager.Instance.SelfIcon;
                fi--;
            }
            else
            {
                m_friendsIcons[i].mainTexture = l[fi].Icon;
            }
            i++;
            fi++;
        }

        // The shown place is one-based, so index 0 displays as first.
        m_bottomText.text = string.Format(Localization.Get("SocialShareCompleted"), selfScore, index+1);

        m_shareBottomText = Localization.Get("SocialShareRanking");
        m_shareBottomText = string.Format(m_shareBottomText, index + 1);

        m_bottomTween.gameObject.SetActive(true);
        m_bottomTween.ShowEffect();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onClickShareBottom()
    {
        // Shares the text prepared by showBottom; onShareBottomFinish receives the result.
        SocialManager.Instance.CurrentPlatform.share(string.Empty, m_shareBottomText, onShareBottomFinish);
    }

    public void onClickShare()
    {
        SocialManager.Instance.CurrentPlatform.share(string.Empty, m_shareText, onShareFinish);
    }

    void onShareBottomFinish(bool success)
    {
        if (success)
        {
            // Only a successful share hides the strip; a failed share leaves it visible for
            // another try.
            m_bottomTween.HideEffect(null);
        }
    }

    void onShareFinish(bool success)
    {
        if (success)
        {
            // A successful share closes the popup the same way a close click does, which also
            // releases startToShow.
            closeStory();
        }
    }
}
