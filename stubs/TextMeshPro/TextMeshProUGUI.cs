// Stand-in for TextMeshPro (TMPro.TextMeshProUGUI): a UI text that keeps its text and colour.
// Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        private string textValue = "";

        /// <summary>The text shown; null is kept as "".</summary>
        public string text { get { return textValue; } set { textValue = value ?? ""; } }
    }
}
