using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    /// <summary>
    /// What the tutorial window is opened with: the task, the objects it points at (the first one is
    /// the one to tap), the controller that opened it, whether tapping the target closes the window,
    /// and whether the window shows the task's own text (the match tutorial shows bubbles instead).
    /// </summary>
    public class TutorialContext
    {
        public readonly TutorialTask Task;
        public readonly List<Transform> Targets;
        public readonly Object ParentController;
        public readonly bool CloseOnTargetTap;
        public readonly bool ShowTaskText;

        public TutorialContext(TutorialTask task, List<Transform> targets, Object parentController, bool closeOnTargetTap, bool showTaskText = true)
        {
            Task = task;
            Targets = targets;
            ParentController = parentController;
            CloseOnTargetTap = closeOnTargetTap;
            ShowTaskText = showTaskText;
        }
    }
}
