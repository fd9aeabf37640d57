using System;
using DorlaVia.Saving;

namespace Assets.Scripts.Data.AppData
{
    /// <summary>
    /// The application's saved data (GlobalData.ApplicationDS).
    /// </summary>
    [Serializable]
    public class AppDataSO : ASaveObject
    {
        public override void WriteDefaults()
        {
        }
    }
}
