/*
 * Scene tests for the quest, tutorial, slideshow and day/night components. Each test builds its
 * GameObjects with the SceneTest helpers and calls Play to start them. It then drives the
 * components through direct calls, object enable toggles or frame steps. Checks cover component
 * state and the ordered labels that the events hooked up by Note leave in log. The quest test and
 * the day/night test first call BuildMain, and the day/night cycle reports through main's
 * onBecameDay and onBecameNight events.
 */
using OG.Locale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class QuestTests : SceneTest
    {
        /// <summary>
        /// Puts a QuestPart on its own GameObject named from both ids, so Part(3, 1) gives
        /// "Part3.1" with questId 3 and partId 1. The test expects a completed part to count only
        /// toward the quest with the same questId.
        /// </summary>
        QuestPart Part(int quest, int part)
        {
            QuestPart p = Go("Part" + quest + "." + part).AddComponent<QuestPart>();
            p.questId = quest;
            p.partId = part;
            return p;
        }

        [Fact]
        public void TutorialQuestIsShownAndEndsWhenItsPartsAreDone()
        {
            BuildMain();
            TutorialQuest q = Add<TutorialQuest>(Go("Tutorial"));
            q.questId = 3;
            q.partsCount = 2;
            q.tutorialTextId = "TUTORIAL_PARK";
            q.tutorialPreview = Picture("park");
            q.infoHolder = Add<TutorialInfoHolder>(Go("Info"));
            q.infoHolder.localizedText = Go("Text", q.infoHolder.transform).AddComponent<LocalizedText>();
            Note(q.onQuestStart, "start");
            Note(q.onQuestEnd, "end");
            Quest other = Go("Other").AddComponent<Quest>();
            other.questId = 4;
            QuestPart first = Part(3, 0), second = Part(3, 1), foreign = Part(4, 0);
            Play();

            // OnEnter is called twice, yet the log must still hold a single "start" after the info
            // button is pressed.
            q.OnEnter();
            q.OnEnter();
            Assert.True(q.infoHolder.gameObject.activeSelf);
            Assert.Same(q.tutorialPreview, q.infoHolder.image.sprite);
            Assert.Equal("TUTORIAL_PARK", q.infoHolder.localizedText.TextID);
            q.infoHolder.button.onClick.Invoke();
            Assert.Equal(new[] { "start" }, log);

            // Neither a repeated completion of part 0 nor a part of quest 4 may finish quest 3,
            // which has partsCount 2. The foreign part does complete quest 4 on its own, and only
            // the distinct second part completes quest 3 and adds "end".
            first.Complete();
            first.Complete();
            foreign.Complete();
            Assert.False(q.IsComplete);
            Assert.True(other.IsComplete);
            second.Complete();
            Assert.True(q.IsComplete);
            Assert.Equal(new[] { "start", "end" }, log);
            // Leaving the quest must hide the info panel that OnEnter showed.
            q.OnExit();
            Assert.False(q.infoHolder.gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void TutorialsShowOnceAndStayHiddenAfterwards()
        {
            // The tagged trigger stays shown on its first Play. The untagged one is expected
            // hidden after Play even though showImmediate is set.
            TutorialTrigger trigger = Go("Trigger").AddComponent<TutorialTrigger>();
            trigger.tutorialPrefsTag = "tutorial_garage";
            TutorialTrigger untagged = Go("Untagged").AddComponent<TutorialTrigger>();
            untagged.showImmediate = true;
            TutorialShower shower = Add<TutorialShower>(Go("Shower"));
            shower.prefs_tag = "tutorial_map";
            Note(shower.onShowEvent, "show");
            Note(shower.onHideEvent, "hide");
            Play();
            Assert.True(trigger.gameObject.activeSelf);
            Assert.False(untagged.gameObject.activeSelf);
            Assert.Equal(new[] { "show" }, log);
            // Showing stores true under the shower's prefs_tag, and that flag is what hides it on
            // later enables.
            Assert.True(ExtendedPrefs.GetBool("tutorial_map"));

            // Once viewed, re-enabling either object deactivates it again. The expected log gains
            // two hide entries across the shower's disable and its re-enable.
            trigger.OnTutorialViewed();
            trigger.gameObject.SetActive(false);
            trigger.gameObject.SetActive(true);
            Assert.False(trigger.gameObject.activeSelf);
            shower.gameObject.SetActive(false);
            shower.gameObject.SetActive(true);
            Assert.False(shower.gameObject.activeSelf);
            Assert.Equal(new[] { "show", "hide", "hide" }, log);

            // Setting showImmediate overrides the stored flags, so both objects stay active and
            // the fourth log entry is a new "show".
            trigger.showImmediate = shower.showImmediate = true;
            trigger.gameObject.SetActive(true);
            shower.gameObject.SetActive(true);
            Assert.True(trigger.gameObject.activeSelf && shower.gameObject.activeSelf);
            Assert.Equal("show", log[3]);
            NoExceptions();
        }

        [Fact]
        public void ImageListStepsThroughItsImagesToTheEnd()
        {
            // Next steps through spriteList on the Image of the same GameObject, and stepping past
            // the last sprite raises onEnd. Re-enabling the object rewinds it to the first sprite.
            ImageList list = Add<ImageList>(Go("Slides"));
            list.spriteList = new[] { Picture("a"), Picture("b") };
            Note(list.onEnd, "end");
            Image image = list.GetComponent<Image>();
            Play();
            Assert.Same(list.spriteList[0], image.sprite);
            list.Next();
            Assert.Same(list.spriteList[1], image.sprite);
            list.Next();
            Assert.Equal(new[] { "end" }, log);
            list.gameObject.SetActive(false);
            list.gameObject.SetActive(true);
            Assert.Same(list.spriteList[0], image.sprite);
            NoExceptions();
        }

        [Fact]
        public void DayTurnsIntoNightAndBack()
        {
            // The gradients map night (0) to black and day (1) to white, fog is red at both ends
            // and fog density is a flat 0.5. With these settings every checked value follows from
            // one day factor.
            BuildMain();
            GameObject s = Go("Sun");
            s.AddComponent<Light>();
            s.transform.eulerAngles = new Vector3(10, 0, 0);
            DayTimeCycle d = Add<DayTimeCycle>(s);
            d.nightDayColor.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, new GradientAlphaKey[0]);
            d.nightDayFogColor.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.red, 1) }, new GradientAlphaKey[0]);
            d.fogDensityCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 0.5f));
            Go("Lamp", d.emitMaterialsContainer).AddComponent<EmitRenderer>().Renderer.sharedMaterials = new[] { new Material(Shader.Find("Standard")) };
            d.dynamicLights = new[] { new DayTimeCycle.DynamicLight { light = Go("StreetLight").AddComponent<Light>(), nightIntensity = 2 } };
            RenderSettings.skybox = new Material(Shader.Find("Standard"));
            main.dayTimeCycle = d;
            Note(main.onBecameDay, "day");
            Note(main.onBecameNight, "night");
            Play();
            // The sun 10 degrees over the horizon: (sin 10 + 0.2) / 1.2 of the day's light.
            float day = (Mathf.Sin(10 * Mathf.Deg2Rad) + 0.2f) / 1.2f;
            // Worked numbers: sin 10° ≈ 0.1736, so day ≈ (0.1736 + 0.2) / 1.2 ≈ 0.311. The main
            // light should be about 0.934, ambient intensity and ambient red about 0.311, skybox
            // thickness 0.87 − 0.47·0.311 ≈ 0.724, and lamp emission red 1 − 0.311 ≈ 0.689.
            Assert.Equal(3 * day, d.mainLight.intensity, 3);
            Assert.Equal(day, RenderSettings.ambientIntensity, 3);
            Assert.Equal(day, RenderSettings.ambientLight.r, 3);
            Assert.Equal(Color.red, RenderSettings.fogColor);
            Assert.Equal(0.87f - 0.47f * day, RenderSettings.skybox.GetFloat("_AtmosphereThickness"), 3);
            Material lamp = d.emitMaterialsContainer.GetComponentInChildren<MeshRenderer>().sharedMaterial;
            Assert.Equal(1 - day, lamp.GetColor("_EmissionColor").r, 3);

            // Within 180 frames the cycle reports night once. After 900 more frames the sun is
            // dark and the street light is at its nightIntensity of 2. After 1000 more frames it
            // is day again.
            UnityHost.Frames(180);
            Assert.Equal(new[] { "night" }, log);
            UnityHost.Frames(900);
            Assert.Equal(0f, d.mainLight.intensity);
            Assert.Equal(2f, d.dynamicLights[0].light.intensity);
            UnityHost.Frames(1000);
            Assert.Equal(new[] { "night", "day" }, log);
            Assert.Equal(DayTimeCycle.DayState.DAY, d.currentState);
            NoExceptions();
        }
    }
}
