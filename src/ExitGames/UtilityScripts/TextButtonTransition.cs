/*
 * Swaps a UI Text's colour between two set colours while the pointer is over it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ExitGames.UtilityScripts
{
    /// <summary>
    /// RequireComponent makes sure a Text is on the object, so the lookup in Awake finds one.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TextButtonTransition : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Text _text;
        public Color NormalColor = Color.white;
        public Color HoverColor = Color.black;

        public void Awake()
        {
            _text = this.GetComponent<Text>();
        }

        /// <summary>
        /// Awake has to run before these pointer handlers, because they use the cached _text.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            _text.color = HoverColor;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _text.color = NormalColor;
        }
    }
}
