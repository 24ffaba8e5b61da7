/*
 * Exercises LocalisationManager on hand-built Text objects. Initialise with no argument rewrites
 * only active objects tagged TranslatableText, looking the new text up by the object's name, and
 * leaves untagged, unknown-key and inactive ones as they were. Initialise given a root object also
 * reaches its inactive children. Translate returns the English text, or an empty string for an
 * unknown key.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Localisation by the device language (English here).
    public class LocalisationTests : GameTest
    {
        /// <summary>
        /// Builds a bare GameObject holding a Text; the tag is set only when translatable and the
        /// parent only when one is given, so otherwise the object is a scene root.
        /// </summary>
        static Text MakeText(string name, string text, bool translatable, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (translatable)
                go.tag = "TranslatableText";
            if (parent != null)
                go.transform.SetParent(parent);
            Text t = go.AddComponent<Text>();
            t.text = text;
            return t;
        }

        [Fact]
        public void ActiveTaggedTextsGetTheTextKeyedByTheirObjectName()
        {
            Text play = MakeText("PlayText", "jouer", true);
            Text untagged = MakeText("RateText", "noter", false);
            // An unknown name keeps its existing text rather than being blanked, unlike Translate,
            // which returns empty for the same kind of key.
            Text unknown = MakeText("NoSuchKey", "as is", true);
            Text hidden = MakeText("ExitText", "quitter", true);
            hidden.gameObject.SetActive(false);

            LocalisationManager.Initialise();

            Assert.Equal("PLAY", play.text);
            Assert.Equal("noter", untagged.text);
            Assert.Equal("as is", unknown.text);
            Assert.Equal("quitter", hidden.text);
        }

        [Fact]
        public void APopUpIsTranslatedWithItsInactiveChildren()
        {
            GameObject popUp = new GameObject("PopUp");
            Text exit = MakeText("ExitText", "quitter", true, popUp.transform);
            exit.gameObject.SetActive(false);

            LocalisationManager.Initialise(popUp);

            Assert.Equal("EXIT", exit.text);
        }

        [Fact]
        public void TranslateGivesTheKeysTextOrEmptyForAnUnknownKey()
        {
            Assert.Equal("MAX", LocalisationManager.Translate("MaximumText"));
            Assert.Equal("", LocalisationManager.Translate("NoSuchKey"));
        }
    }
}
