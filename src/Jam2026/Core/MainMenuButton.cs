/*
 * Recolors a menu button's label and images to show whether it is selected, and can replace its
 * label text. When selected, SetSelected gives the text and both icon arrays the selected color
 * and the background images the background color. When deselected, all of them get the normal
 * color. Null array entries and a missing text component are skipped.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;



namespace Jam2026.Core
{
    public class MainMenuButton : MonoBehaviour
    {
        [Header("References")][SerializeField] private TMP_Text _buttonText;

        [SerializeField] private Image[] _icons;

        [SerializeField] private Image[] _imagesIcons;

        [SerializeField] private Image[] _imagesBG;

        [Header("Settings")][SerializeField] private Color _selectedColor = Color.yellow;

        [SerializeField] private Color _backgroundColor = Color.yellow;

        [SerializeField] private Color _normalColor = Color.white;
        
        public void SetSelected(bool isSelected)
        {
            if (_buttonText != null)
            {
                _buttonText.color = isSelected ? _selectedColor : _normalColor;
            }
            // The three arrays themselves must be assigned, since each foreach runs over them
            // without a null check.
            foreach (var img in _icons)
            {
                if (img != null)
                {
                    img.color = isSelected ? _selectedColor : _normalColor;
                }
            }
            foreach (var img in _imagesIcons)
            {
                if (img != null)
                {
                    img.color = isSelected ? _selectedColor : _normalColor;
                }
            }
            // Background images have their own selected color, but they share the normal color
            // with the rest when deselected.
            foreach (var img in _imagesBG)
            {
                if (img != null)
                {
                    img.color = isSelected ? _backgroundColor : _normalColor;
                }
            }
        }

        public void SetText(string newText)
        {
            if (_buttonText != null)
            {
                _buttonText.text = newText;
            }
        }
    }

}
