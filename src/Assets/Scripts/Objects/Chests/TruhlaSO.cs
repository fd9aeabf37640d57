using System;
using DorlaVia.Saving;

namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// The saved chest slots (GlobalData.TruhlyDS).
    /// </summary>
    [Serializable]
    public class TruhlaSO : ASaveObject
    {
        public override void WriteDefaults()
        {
        }
    }
}
