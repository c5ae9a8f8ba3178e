/*
 * Keeps a UILabel's effect colour alpha at 0.6 times the sibling TweenAlpha's current value, so
 * the glow fades with the tween.
 */
using UnityEngine;

public class TweenAlphaLabelEffect : MonoBehaviour
{
    private UILabel label;
    private TweenAlpha tween;

    void Awake()
    {
        label = GetComponent<UILabel>();
        tween = GetComponent<TweenAlpha>();
    }

    void Update()
    {
        label.effectColor = new Color(label.effectColor.r, label.effectColor.g, label.effectColor.b, tween.value * 0.6f);
    }
}
