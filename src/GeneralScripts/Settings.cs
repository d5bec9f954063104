/*
 * Wires up the settings panel. The sound button mutes the camera's AudioSource and zeroes the
 * slider. The link buttons open external pages, and some also add to the Journal's "Discovery"
 * counter and mark a WheelCondition as finished on the player. The volume slider starts from
 * Player.Instance.Volume and writes each change back to it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GeneralScripts
{
    public class Settings : MonoBehaviour
    {
        public Button soundButton;
        public Button facebook;
        public Button instagram;
        public Button youtube;
        public Button idleWorldAtom;
        public Button idleWorld;
        public Button idleCastle;

        public Slider soundsSlider;
        

        void Start()
        {
            soundButton.onClick.AddListener(Mute);
            facebook.onClick.AddListener(OpenFacebook);
            instagram.onClick.AddListener(OpenInstagram);
            youtube.onClick.AddListener(OpenYoutube);
            idleWorldAtom.onClick.AddListener(OpenIdleWorldAtom);
            idleWorld.onClick.AddListener(OpenIdleWorld);
            idleCastle.onClick.AddListener(OpenIdleCastle);

            // The value is set before the listener is added, so this first assignment does not
            // call ValueChangeCheck.
            soundsSlider.value = Crusher.Core.Player.Instance.Volume;
            soundsSlider.onValueChanged.AddListener((a) => { ValueChangeCheck(); });
        }

        private void Mute()
        {
            var audioSource = Camera.main.GetComponent<AudioSource>();
            audioSource.volume = 0;
            // Setting the slider to 0 raises onValueChanged when the value actually changes, so
            // ValueChangeCheck saves a volume of 0 to the player.
            soundsSlider.value = 0;
        }

        private void OpenFacebook()
        {
            Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
            // Only this link and the three game links finish a condition. Instagram and YouTube
            // record nothing.
            Crusher.Core.Player.Instance.FinishCondition(Crusher.Enums.WheelCondition.FacebookLink);
        }

        private void OpenInstagram()
        {
            Application.OpenURL("https://www.instagram.com/example_studio/");
        }

        private void OpenYoutube()
        {
            Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
        }

        private void OpenIdleWorldAtom()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.idleuniverseatom");
            GameGrind.Journal.Increment("Discovery", 1);
            Crusher.Core.Player.Instance.FinishCondition(Crusher.Enums.WheelCondition.IdleWorldLink);
        }

        private void OpenIdleWorld()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.idleuniverse");
            GameGrind.Journal.Increment("Discovery", 1);
            // Both this button and OpenIdleWorldAtom finish the same IdleWorldLink condition.
            Crusher.Core.Player.Instance.FinishCondition(Crusher.Enums.WheelCondition.IdleWorldLink);
        }

        private void OpenIdleCastle()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.idlecastle");
            GameGrind.Journal.Increment("Discovery", 1);
            Crusher.Core.Player.Instance.FinishCondition(Crusher.Enums.WheelCondition.IdleCastleLink);
        }

        public void ValueChangeCheck()
        {
            // This only stores the volume on the player. It does not change any AudioSource here.
            Crusher.Core.Player.Instance.Volume = soundsSlider.value;
        }
    }
}
