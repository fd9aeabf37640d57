using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Objects;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Tutorial
{
    /// <summary>
    /// The tutorial window: an arrow points at the target, a hole over it lets the player tap it, and
    /// the task's text explains the step. Tapping the hole closes the window, and the opener's close
    /// callback then does what the target does.
    /// </summary>
    public class TutorialMainWindow : BaseWindowController
    {
        public TutorialArrowController TutorialArrow;
        public Button TutorialHole;
        public Localize TaskText;

        private TutorialContext _context;

        public static List<Transform> GetObjectTransforms(List<GameObject> objects)
        {
            return objects.ConvertAll(o => o.transform);
        }

        protected internal override void InitializeWindow()
        {
            TutorialHole.onClick.AddListener(OnHoleTapped);
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            _context = (TutorialContext)context;
            var target = _context.Targets[0];

            TutorialArrow.gameObject.SetActive(true);
            TutorialArrow.Initialize(target.gameObject, Vector3.one);
            TutorialArrow.SetArrow();
            TutorialHole.transform.position = target.position;

            TaskText.gameObject.SetActive(_context.ShowTaskText);
            if (_context.ShowTaskText && _context.Task != null)
            {
                TaskText.Term = _context.Task.Term;
            }
        }

        protected internal override void OnWindowClosed()
        {
            TutorialArrow.gameObject.SetActive(false);
        }

        private void OnHoleTapped()
        {
            if (_context != null && _context.CloseOnTargetTap)
            {
                CloseWindow();
            }
        }
    }
}
