/*
 * Keeps an index over ItemsCount items that either wraps or is clamped to the ends. It is moved by
 * the two buttons or by the CurrentIndex setter, and the new index is dispatched after every
 * actual change. Button interactability is refreshed on start, on enable and after each change, so
 * the end buttons are disabled unless cycling is on.
 */
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attach to GameObject containing two Buttons named ButtonNext and ButtonPrev
/// Exists trigger SignalOnIndexChanged which sends int CurrentIndex
/// </summary>
public class ScrollingButtons : MonoBehaviour
{
    public Button ButtonPrev;
    public Button ButtonNext;
    public int ItemsCount;
    public bool IsCycling;

    private int _currentIndex;
    
    private readonly Signal<int> _signalOnIndexChanged = new Signal<int>();

    public int CurrentIndex { get => _currentIndex; set => SetCurrentIndex(value); }
    public Signal<int> SignalOnIndexChanged { get => _signalOnIndexChanged; }

    public TextMeshProUGUI displayedText;

    #region Unity methods
    
    private void Start()
    {
        RefreshButtons();
    }

    private void OnEnable()
    {
        if (ButtonPrev)
            ButtonPrev.onClick.AddListener(LeftClick);
        if (ButtonNext)
            ButtonNext.onClick.AddListener(RightClick);
        
        RefreshButtons();
    }

    /// <summary>
    /// RemoveAllListeners clears every listener on both buttons, including any added elsewhere.
    /// OnEnable re-adds the two click handlers.
    /// </summary>
    private void OnDisable()
    {
        if (ButtonPrev != null)
            ButtonPrev.onClick.RemoveAllListeners();
        
        if (ButtonNext != null)
            ButtonNext.onClick.RemoveAllListeners();
    }

    #endregion
    
    public void LeftClick()
    {
        SetCurrentIndex(_currentIndex-1);
    }

    public void RightClick()
    {
        SetCurrentIndex(_currentIndex+1);
    }

    private void SetCurrentIndex(int value)
    {
        // Setting the current value again is a no-op and sends no signal.
        if (value == _currentIndex)
            return;
        
        if (IsCycling)
        {
            if (value < 0)
            {
                // C# remainder keeps the sign of the dividend, so a negative value wraps from the
                // end. For example, with 5 items, -1 becomes 5 + (-1) = 4.
                _currentIndex = ItemsCount + value % ItemsCount;
            }
            else
            {
                _currentIndex = value % ItemsCount;
            }
        }
        else
        {
            // Without cycling, the index stops at the first or last item instead of wrapping.
            _currentIndex = Mathf.Clamp(value, 0, ItemsCount-1);
        }

        RefreshButtons();
        
        SignalOnIndexChanged.Dispatch(CurrentIndex);
    }

    /// <summary>
    /// Ends are disabled only in non-cycling mode, since cycling can always move in both
    /// directions.
    /// </summary>
    public void RefreshButtons()
    {
        if (ButtonPrev != null)
            ButtonPrev.interactable = IsCycling || _currentIndex != 0;
        
        if (ButtonNext != null)
            ButtonNext.interactable = IsCycling || _currentIndex != (ItemsCount-1);
    }
}
