/*
 * Drives the Fader cartridge obtained from GameFrame. Two button handlers each start a 3-second
 * black fade. Start runs a fixed black-in, black-out, pause, white-in sequence, yielding on
 * FadeEndWait so each fade finishes before the next one begins.
 */
using System.Collections;
using UnityEngine;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

namespace Rensaren.GameFrame.DemoFade
{
    public class DemoFade : MonoBehaviour
    {
        public void buttonFadeIn()
        {
            GameFrame.GetCartridge<Fader>()
                .FadeInBlack(3.0f, () => { }, false);

        }
        public void buttonFadeOut()
        {
            GameFrame.GetCartridge<Fader>()
                .FadeOutBlack(3.0f, () => { }, false);

        }



        private IEnumerator Start()
        {
            var fade_org = GameFrame.GetCartridge<Fader>();
            fade_org.FadeInBlack(3.0f, () => { }, false);
            yield return fade_org.FadeEndWait();
            fade_org.FadeOutBlack(2.0f, () => { }, false);
            yield return fade_org.FadeEndWait();
            // Waits 5 seconds of scaled game time between the black fade-out and the white
            // fade-in.
            yield return new WaitForSeconds(5.0f);
            fade_org.FadeInWhite(5.0f, () => { }, false);
            yield return fade_org.FadeEndWait();
        }

        void Update()
        {

        }

    }
}
