/*
 * Switches the attached Text between HoverColor and NormalColor as the pointer enters and leaves.
 * Awake caches the Text, which RequireComponent guarantees is present.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace ExitGames.UtilityScripts {
    [RequireComponent( typeof(Text) )]
    public class TextButtonTransition : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        private Text _text;
        public Color NormalColor = Color.white;

        public Color HoverColor = Color.black;


        public void Awake() {
            _text = GetComponent< Text >();
        }


        public void OnPointerEnter( PointerEventData eventData ) {
            _text.color = HoverColor;
        }


        /// <summary>
        /// The Text keeps its own starting colour, not NormalColor, until the first exit.
        /// </summary>
        public void OnPointerExit( PointerEventData eventData ) {
            _text.color = NormalColor;
        }
    }
}
