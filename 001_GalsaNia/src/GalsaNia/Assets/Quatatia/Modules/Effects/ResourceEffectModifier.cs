/*
 * Sets a UI Image's sprite and a Text label's content and colour through overloads that build on
 * each other. The sprite-and-text overloads call the sprite-only one, and the colour overloads set
 * the content first. Image and Text are public fields, so they must be assigned before any Modify
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Galsania.Assets.Quatatia.Modules.Effects
{
    public class ResourceEffectModifier : MonoBehaviour
    {
        public Image Image;
        public Text Text;

        public void Modify(Sprite sprite)
        {
            Image.sprite = sprite;
        }

        public void Modify(Sprite sprite, string text)
        {
            Modify(sprite);
            Text.text = text;
        }

        public void Modify(Sprite sprite, string text, Color textcolor)
        {
            Modify(sprite, text);
            Text.color = textcolor;
        }

        /// <summary>
        /// Text-only overloads never touch Image, so Image may be unassigned when only these are
        /// used.
        /// </summary>
        public void Modify(string text)
        {
            Text.text = text;
        }

        public void Modify(string text, Color textcolor)
        {
            Modify(text);
            Text.color = textcolor;
        }
    }
}
