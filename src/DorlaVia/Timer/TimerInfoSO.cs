using UnityEngine;

namespace DorlaVia.Timer
{
    /// <summary>
    /// A timer as an asset: the ID under which the TimerManager keeps it.
    /// </summary>
    public class TimerInfoSO : ScriptableObject
    {
        public string TimerID;
    }
}
