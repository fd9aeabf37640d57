// Stand-in for TextMesh Pro (TMPro): a text component that holds its text and colour; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}
