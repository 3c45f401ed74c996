/*
 * Shows one of three stealth icons to match a StealthState, starting with the visible icon.
 * FirstPersonController switches it to hidden on entering a hiding spot and back to visible on
 * leaving.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Jam2026.Core.Player
{
    public class StealthUI : MonoBehaviour
    {
        [Header("Icons")]
        [SerializeField] private GameObject _visibleIcon;
        [SerializeField] private GameObject _hiddenIcon;
        [SerializeField] private GameObject _chasedIcon;

        private void Start()
        {
            // Start forces the visible icon so the scene begins in a known state.
            SetState(StealthState.Visible);
        }

        public void SetState(StealthState state)
        {
            // Disable all first
            if (_visibleIcon) _visibleIcon.SetActive(false);
            if (_hiddenIcon) _hiddenIcon.SetActive(false);
            if (_chasedIcon) _chasedIcon.SetActive(false);

            // Enable active one
            switch (state)
            {
                // A value without a case leaves every icon off, and a missing icon reference is
                // skipped without error.
                case StealthState.Visible:
                    if (_visibleIcon) _visibleIcon.SetActive(true);
                    break;
                case StealthState.Hidden:
                    if (_hiddenIcon) _hiddenIcon.SetActive(true);
                    break;
                case StealthState.Chased:
                    if (_chasedIcon) _chasedIcon.SetActive(true);
                    break;
            }
        }
    }
}
