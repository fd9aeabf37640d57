/*
 * Stores a localization term key and resolves it through LocalizationManager in the current
 * language, passing the current right-to-left setting.
 */
using I2.Loc;

namespace DorlaVia.I2Utils
{
    [System.Serializable]
    public class I2TermSelector
    {
        public string Term;

        public string GetTranslation()
        {
            return LocalizationManager.GetTranslation(Term, LocalizationManager.IsRight2Left, 0, false, false, null, null);
        }
    }
}
