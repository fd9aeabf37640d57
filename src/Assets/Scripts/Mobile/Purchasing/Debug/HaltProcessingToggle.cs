/*
 * Debug toggle whose state always reads false and whose setter ignores the value it is given.
 */
using UnityEngine;

namespace Assets.Scripts.Mobile.Purchasing.Debug
{
    public class HaltProcessingToggle : NotificationToggle
    {
        protected override bool GetToggleState()
        {
            return false;
        }

        protected override void SetToggleState(bool state)
        {

        }
    }
}
