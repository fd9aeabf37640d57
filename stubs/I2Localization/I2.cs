// Replacement for I2 Localization (I2.Loc): terms and their translations come from one plain table,
// I2Languages.csv, that ships with the game's code (src/Resources); each line is "Term,Translation", and
// {[NAME]} in a translation is replaced by the parameter NAME. Localize writes its term's translation
// into the text component beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> terms;

        /// <summary>
        /// Always false, whatever the language; in I2 Localization it is true while the current
        /// language is written right to left.
        /// </summary>
        public static bool IsRight2Left { get { return false; } }

        private static Dictionary<string, string> Terms
        {
            get
            {
                if (terms != null) return terms;
                terms = new Dictionary<string, string>();
                var path = Path.Combine(AppContext.BaseDirectory, "I2Languages.csv");
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path).Skip(1))
                    {
                        var cells = SplitCsv(line);
                        if (cells.Count >= 2 && cells[0].Length > 0) terms[cells[0]] = cells[1];
                    }
                return terms;
            }
        }

        private static List<string> SplitCsv(string line)
        {
            var cells = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                else if (c == '"') quoted = !quoted;
                else if (c == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
                else cell.Append(c);
            }
            cells.Add(cell.ToString());
            return cells;
        }

        /// <summary>The term's translation, or null when the table has no such term.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            string text;
            // FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers and overrideLanguage are not used
            // here, because each term has one translation; I2 Localization chooses the translation
            // by the current or given language.
            if (string.IsNullOrEmpty(Term) || !Terms.TryGetValue(Term, out text)) return null;
            if (applyParameters && localParametersRoot != null)
                foreach (var p in localParametersRoot.GetComponents<LocalizationParamsManager>())
                    text = p.Apply(text);
            return text;
        }
    }

    public class Localize : MonoBehaviour
    {
        [SerializeField] private string mTerm;

        public string Term { get { return mTerm; } set { SetTerm(value); } }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        private void OnEnable() { OnLocalize(); }

        public void OnLocalize()
        {
            if (!enabled) return;
            var text = LocalizationManager.GetTranslation(mTerm, true, 0, true, true, gameObject, null);
            if (text == null) return;
            var tmp = GetComponent<TMPro.TMP_Text>();
            if (tmp != null) tmp.text = text;
            var ui = GetComponent<Text>();
            if (ui != null) ui.text = text;
        }
    }

    public class LocalizationParamsManager : MonoBehaviour
    {
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
        {
            parameters[ParamName] = ParamValue;
            if (!localize) return;
            foreach (var l in GetComponents<Localize>()) l.OnLocalize();
        }

        internal string Apply(string text)
        {
            foreach (var p in parameters) text = text.Replace("{[" + p.Key + "]}", p.Value);
            return text;
        }
    }
}
