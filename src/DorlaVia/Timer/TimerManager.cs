using DorlaVia.Saving;
using DorlaVia.Utils;

namespace DorlaVia.Timer
{
    /// <summary>
    /// Holds the game's timers (tm), loaded from and saved to their own save file.
    /// </summary>
    public class TimerManager : Singleton<TimerManager>
    {
        private JSDataStorage<TimerModel> _storage;

        public TimerModel tm
        {
            get
            {
                if (_storage == null)
                {
                    _storage = new JSDataStorage<TimerModel>("_tmr", null);
                }
                return _storage.Data;
            }
        }
    }
}
