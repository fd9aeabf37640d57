using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    /// <summary>
    /// One step of a tutorial, set up in the inspector.
    /// </summary>
    public class TutorialTask : ScriptableObject
    {
        /// <summary>
        /// The term of the step's text.
        /// </summary>
        public string Term;
    }
}
