// Replacement for the game's customised copy of Unity UI Extensions' VerticalScrollSnap
// (UnityEngine.UI.Extensions): a pager of explicit pages whose scrolling stops at MaxPages. Nothing is
// drawn or dragged; GoToScreen is the snap to a page.
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class VerticalScrollSnap : MonoBehaviour
    {
        public class SelectionPageChangedEvent : UnityEvent<int> { }

        public GameObject[] ExplicitPages = new GameObject[0];
        public int MaxPages;
        public int _currentPage;
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

        public int CurrentPage
        {
            get { return _currentPage; }
        }

        public void Initialize()
        {
            _currentPage = 0;
        }

        /// <summary>Once its pages are laid out, the pager announces the page it starts on.</summary>
        private void Start()
        {
            OnSelectionPageChangedEvent.Invoke(_currentPage);
        }

        /// <summary>Snaps to a page within the first MaxPages; a new page is announced.</summary>
        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < 0 || screenIndex >= MaxPages || screenIndex == _currentPage) return;
            _currentPage = screenIndex;
            OnSelectionPageChangedEvent.Invoke(screenIndex);
        }

        public void UpdateLayout() { }
    }
}
