/*
 * Colours a Unity UI Button from a ButtonPallet asset chosen by key. ButtonColorizer also runs in
 * edit mode, where it paints the main Image directly. In play mode, Start switches the Button to
 * colour-tint transitions on that Image, whitens the Image, and the palette colours then go into
 * the Button's ColorBlock. ButtonPallet is a ScriptableObject that maps each key to main, pressed
 * and border colours, plus one shared pressed fade time.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

using UI;

namespace UI.Style {
    [RequireComponent(typeof (Button))]
    [ExecuteInEditMode]
    public class ButtonColorizer : MonoBehaviour {
    #region Member Variables
        /// <summary>
        /// Serialized, so the key chosen in the inspector is applied when Start runs.
        /// </summary>
        [SerializeField]
        private ButtonPallet.EKey m_PalletKey = ButtonPallet.EKey.Inactive;
        public ButtonPallet buttonPallet;
        public Image buttonBorderImage;
        public Image buttonMainImage;
        /// <summary>
        /// The cached Button is not serialized; it is fetched on first access and cleared in
        /// OnDestroy.
        /// </summary>
        [NonSerialized]
        private Button m_ColorizedButton;
    #endregion

    #region Accessors
        public ButtonPallet.EKey palletKey {
            get { return m_PalletKey; }
            // Recolours only when the key actually changes, so setting the same key again does
            // nothing.
            set {
                if (m_PalletKey != value) {
                    m_PalletKey = value;
                    Colorize();
                }
            }
        }

        public Button colorizedButton {
            get {
                if (m_ColorizedButton == null) {
                    m_ColorizedButton = GetComponent<Button>();
                }
                return m_ColorizedButton;
            }
        }
    #endregion

        private void Colorize() {
            if (buttonPallet != null) {
                // With no palette assigned nothing is recoloured; a key outside the palette's
                // switch throws.
                ButtonPallet.Entry palletEntry = buttonPallet[palletKey];
                if (buttonBorderImage != null) {
                    buttonBorderImage.color = palletEntry.borderColor;
                }
                if (buttonMainImage != null) {
                    // Normal, highlighted and disabled all use the main colour, so only pressing
                    // changes the look, fading over pressedTransitionTime.
                    if (Application.isPlaying) {
                        // Colorize with a transition tend while playing.
                        // colorized button's transition mode gets set to colorTint in the start function.
                        colorizedButton.colors = new ColorBlock {
                            normalColor =       palletEntry.mainColor,
                            disabledColor =     palletEntry.mainColor,
                            highlightedColor =  palletEntry.mainColor,
                            pressedColor =      palletEntry.pressedColor,
                            fadeDuration =      buttonPallet.pressedTransitionTime,
                            colorMultiplier =   1f,
                        };
                    } else {
                        // Colorize without transition color tending while in editor.
                        // Changing the button's transition mode to colorMode while in the editor adds
                        //  the ColorTint monobehaviour to the GameObject.
                        buttonMainImage.color = palletEntry.mainColor;
                    }
                }
            }
        }

        private void Start() {
            if (Application.isPlaying && buttonMainImage != null) {
                // The main image becomes the tint target and is set to white, because ColorTint
                // multiplies the graphic's colour by the tint; white leaves the palette colours
                // unchanged.
                colorizedButton.transition = Selectable.Transition.ColorTint;
                colorizedButton.targetGraphic = buttonMainImage;

                // Make sure the behaviour for the attached button is set to a transition
                //  become only the Image part of the button object has a color tend applied.
                buttonMainImage.color = Color.white;
            }

            // Colorize with set pallet key value.
            Colorize();
        }

        void OnDestroy() {
            m_ColorizedButton = null;
        }
    }

    public class ButtonPallet : ScriptableObject {
    #region Subtypes
        /// <summary>
        /// Positive, Negative and Disabled share values with PositiveActive, NegativeActive and
        /// Inactive, so the indexer returns the same entries for them.
        /// </summary>
        public enum EKey {
            Inactive,
            PositiveActive,
            NegativeActive,
            NeutralActive,
            Upgrade,
            Ascend,
            Normal,
            Primary,
            AdWatchReady,
            AdWatchNotReady,
            HereoUpgradeAvailable,
            HereoUpgradeNotAvailable,
            // Other names callers use for the keys above; they share those keys' colours.
            Positive = PositiveActive,
            Negative = NegativeActive,
            Disabled = Inactive,
        }

        /// <summary>
        /// A value type, so the indexer returns a copy; changing a returned entry does not alter
        /// the asset.
        /// </summary>
        [Serializable]
        public struct Entry {
            public Color mainColor;
            public Color pressedColor;
            public Color borderColor;
        }
    #endregion

    #region Member Variables
    public Entry inactive;
    public Entry positiveActive;
    public Entry negativeActive;
    public Entry neutralActive;
    public Entry upgrade;
    public Entry ascend;
    public Entry normal;
    public Entry primary;
    public Entry adWatchReady;
    public Entry adWatchNotReady;
    public Entry heroUpgradeAvailable;
    public Entry heroUpgradeNotAvailable;
    /// <summary>
    /// Seconds the pressed-colour fade takes in play mode.
    /// </summary>
    public float pressedTransitionTime = 0.1f;
    #endregion

    #region Indexer
        public Entry this[EKey key] {
            get {
                switch (key) {
                    // Any value not listed below, such as an integer cast to EKey, throws.
                    default:
                        throw new Exception("Invalid button pallet key.");
                    case EKey.Inactive:
                        return inactive;
                    case EKey.PositiveActive:
                        return positiveActive;
                    case EKey.NegativeActive:
                        return negativeActive;
                    case EKey.NeutralActive:
                        return neutralActive;
                    case EKey.Upgrade:
                        return upgrade;
                    case EKey.Ascend:
                        return ascend;
                    case EKey.Normal:
                        return normal;
                    case EKey.Primary:
                        return primary;
                    case EKey.AdWatchReady:
                        return adWatchReady;
                    case EKey.AdWatchNotReady:
                        return adWatchNotReady;
                    case EKey.HereoUpgradeAvailable:
                        return heroUpgradeAvailable;
                    case EKey.HereoUpgradeNotAvailable:
                        return heroUpgradeNotAvailable;
                }
            }
        }
    #endregion
    }
}
