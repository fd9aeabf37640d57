/*
 * Shows a "+N" skull label and stores a callback; AfterSkullAdded invokes it. SkullChestTimer
 * passes AfterSkullAnimation as that callback.
 */
using TMPro;
using UnityEngine;

public class SkullAddedAnimation : MonoBehaviour
{
    public TextMeshProUGUI AddedSkull;

    /// <summary>
    /// Only the latest callback is kept, because each AddSkull replaces it.
    /// </summary>
    private SkullAdded returnAfterAnimation;

    public delegate void SkullAdded();

    public void AddSkull(int addedSkull, SkullAdded skullAddedCallback)
    {
        gameObject.SetActive(true);
        AddedSkull.text = "+" + addedSkull.ToString();
        returnAfterAnimation = skullAddedCallback;
    }

    public void AfterSkullAdded()
    {
        if (returnAfterAnimation != null)
        {
            returnAfterAnimation.Invoke();
        }
    }
}
