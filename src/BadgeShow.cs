/*
 * Shows a clan badge on three Images by taking colors, a pattern and a symbol from ClanFlagData.
 * The choices are five indexes in UsedIndexes. GetHash packs those indexes into one int as
 * base-100 digits, and SetupFlagFromHash unpacks them. The context-menu entries pick random
 * indexes or pack and unpack the current ones.
 */
using Assets.Scripts.Data.Multiplayer.Clan;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BadgeShow : MonoBehaviour
{
    public Image Background;
    public Image Pattern;
    public Image Symbol;
    public ClanFlagData data;

    /// <summary>
    /// Order: background color, pattern, pattern color, symbol, symbol color.
    /// </summary>
    public int[] UsedIndexes = new int[5];

    public void SetupFlag(int flagHash)
    {

    }

    [ContextMenu("Random")]
    public void SetupRandom()
    {
        // Range with int arguments excludes the maximum, so each index is valid for its array. The
        // three colors are drawn independently.
        int backgroundRandom = UnityEngine.Random.Range(0, data.Colors.Length);
        int patternRandom = UnityEngine.Random.Range(0, data.Patterns.Length);
        int patternColorRandom = UnityEngine.Random.Range(0, data.Colors.Length);
        int symbolRandom = UnityEngine.Random.Range(0, data.Symbols.Length);
        int symbolRandomColor = UnityEngine.Random.Range(0, data.Colors.Length);
        SetupFlag(backgroundRandom, patternRandom, patternColorRandom, symbolRandom, symbolRandomColor);
    }
    [ContextMenu("TestHash")]
    public void Hash()
    {
        // Packs the current indexes and unpacks them again, which shows whether they survive the
        // round trip.
        SetupFlagFromHash(GetHash());

    }
    public void SetupFlagFromHash(int hash)
    {

        for (int i = 0; i < UsedIndexes.Length; i++)
        {
            // For example, indexes [5,12,3,7,1] pack to 107031205. At i=1, 107031205/100 =
            // 1070312, and keeping the last two digits gives 12.
            int divideBy = Mathf.FloorToInt(Mathf.Pow(100, i));
            int usedIndex = hash / divideBy; // int division by 100^i moves the i-th index into the lowest two digits

            usedIndex = usedIndex - (usedIndex / 100 * 100); // keeps only the lowest two digits, so the index is an integer <0-99>.

            UsedIndexes[i] = usedIndex;
        }

        SetupFlag();

    }
    public void SetupFlag(int BGColorIndex, int PatternIndex, int PatternColorIndex, int SymbolIndex, int SymbolColorIndex)
    {

        UsedIndexes[0] = BGColorIndex;
        UsedIndexes[1] = PatternIndex;
        UsedIndexes[2] = PatternColorIndex;
        UsedIndexes[3] = SymbolIndex;
        UsedIndexes[4] = SymbolColorIndex;
        SetupFlag();
    }
    public void SetupFlag()
    {
        // A missing Image is skipped. The indexes are not checked against the data arrays, so an
        // index past an array's end throws.
        if (Background != null)
        {
            Background.color = data.Colors[UsedIndexes[0]];
        }
        if (Pattern != null)
        {
            // A null pattern entry hides the pattern Image, but its color is still set.
            if (data.Patterns[UsedIndexes[1]] == null)
            {
                Pattern.gameObject.SetActive(false);
            }
            else
            {
                Pattern.gameObject.SetActive(true);
                Pattern.sprite = data.Patterns[UsedIndexes[1]];
            }

            Pattern.color = data.Colors[UsedIndexes[2]];
        }
        if (Symbol != null)
        {
            if (data.Symbols[UsedIndexes[3]] == null)
            {
                Symbol.gameObject.SetActive(false);
            }
            else
            {
                Symbol.gameObject.SetActive(true);
                Symbol.sprite = data.Symbols[UsedIndexes[3]];
            }

            Symbol.color = data.Colors[UsedIndexes[4]];
        }
    }

    public int GetHash()
    {
        int hashValue = 0;


        for (int i = 0; i < UsedIndexes.Length; i++)
        {
            // Each index takes two decimal digits, so it must be 0–99 to round-trip. Because an
            // int holds about 2.1 billion, the fifth index can be at most 21 for the total to fit.
            hashValue += Mathf.FloorToInt(UsedIndexes[i] * Mathf.Pow(100, i));
        }
        return hashValue;
    }

}
