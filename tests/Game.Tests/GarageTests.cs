/*
 * Tests of the garage screen that load the registered scenes, drive GarageController2 through its
 * handlers and the buttons' onClick events, and read the results back from the car objects, colour
 * buttons, dialogs and the PlayerInfo store. The helpers build the scene and look up a car, its
 * body paint, a colour button, its lock badge and its plate by index. Loading scene 2 again
 * partway through a test checks that a choice was kept in PlayerInfo and is not only held by the
 * controller. Each test ends with NoExceptions, so any exception the host recorded fails it.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using LockType = AvailableColors.LockType;

namespace Game.Tests
{
    public class GarageTests : HostTest
    {
        // Registers the scenes (the Sedan, car 0, gets the given colours if any) and opens the Garage,
        // after the Menu (which holds the AdsManager) when ads are needed.
        static GarageController2 Garage(bool fromMenu = false, params AvailableColors.ColorState[] colors)
        {
            Scenes.RegisterAll();
            if (colors.Length > 0)
            {
                // The colour list on the prefab from Resources.Load is replaced before any scene
                // is loaded, which is why this step comes ahead of Load.
                Resources.Load<GameObject>("Cars/Sedan").GetComponent<AvailableColors>().colors = colors;
            }
            if (fromMenu)
            {
                Load(1);
            }
            return Load(2);
        }

        static GarageController2 Load(int scene)
        {
            SceneManager.LoadScene(scene);
            // Two host frames pass after the load request before the controller is looked up.
            // FindObjectOfType returns null if the scene holds no GarageController2.
            UnityHost.Frames(2);
            return Object.FindObjectOfType<GarageController2>();
        }

        static AvailableColors.ColorState State(Color color, LockType lockType)
        {
            // Each state gets its own new Standard-shader material. Fields such as lockHours and
            // unlockedMinutes keep their defaults unless the caller sets them.
            return new AvailableColors.ColorState { color = color, lockType = lockType, material = new Material(Shader.Find("Standard")) };
        }

        static GameObject Car(GarageController2 garage, int id)
        {
            // Cars are found by child position in carContainer, so a car id is also its child
            // index.
            return garage.carContainer.GetChild(id).gameObject;
        }

        static Color Paint(GarageController2 garage, int id)
        {
            // The paint under test is the _RedColor property of the shared material on the car's
            // "Body" child.
            return Car(garage, id).transform.Find("Body").GetComponent<Renderer>().sharedMaterial.GetColor("_RedColor");
        }

        static ColorButton Button(GarageController2 garage, int index)
        {
            // Passing true also returns inactive buttons, so index is the button's position in the
            // hierarchy even while colorButtons is hidden.
            return garage.colorButtons.GetComponentsInChildren<ColorButton>(true)[index];
        }

        static bool Locked(GarageController2 garage, int index)
        {
            // A colour counts as locked exactly when its button's lockObject is active.
            return Button(garage, index).lockObject.activeSelf;
        }

        static string Plate(GarageController2 garage, int id)
        {
            return Car(garage, id).GetComponentInChildren<CarNumber>().numberText.text;
        }

        [Fact]
        public void TheChosenCarIsShownStoredAndPlayedUntilExit()
        {
            // Car 1 is the last car, so only the Previous button is expected to show.
            PlayerInfo.CurrentCarID = 1;
            GarageController2 garage = Garage();
            Assert.True(Car(garage, 1).activeSelf);
            Assert.False(Car(garage, 0).activeSelf);
            Assert.False(garage.btnNext.activeSelf);
            Assert.True(garage.btnPrevious.activeSelf);

            garage.Previous();
            Assert.True(Car(garage, 0).activeSelf);
            Assert.False(Car(garage, 1).activeSelf);
            Assert.Equal(0, PlayerInfo.CurrentCarID);
            Assert.True(garage.btnNext.activeSelf);
            Assert.False(garage.btnPrevious.activeSelf);

            // Next followed by Previous returns to car 0 before play, so the played car is the one
            // chosen last.
            garage.Next();
            garage.Previous();
            garage.OnPlayButtonClick();
            UnityHost.Frames(2);
            Assert.Equal("Level1", SceneManager.GetActiveScene().name);
            Assert.Equal(0, Object.FindObjectOfType<GameController3>().GetPlayerCar().GetComponent<CarDataHolder>().ID);

            // Reopening the garage still shows car 0, so the choice was stored and not only held
            // by the old controller.
            garage = Load(2);
            Assert.True(Car(garage, 0).activeSelf);
            garage.OnBtnExit();
            UnityHost.Frame();
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            NoExceptions();
        }

        [Fact]
        public void AnAvailableColourPaintsTheCarAndIsStoredForThatCar()
        {
            GarageController2 garage = Garage();
            // The Sedan's shipped colours are white, red and blue, and only the third one starts
            // locked.
            Assert.Equal(new[] { Color.white, Color.red, Color.blue }, garage.colorButtons.GetComponentsInChildren<ColorButton>(true).Select(b => b.image.color));
            Assert.Equal(new[] { false, false, true }, new[] { 0, 1, 2 }.Select(i => Locked(garage, i)));

            Button(garage, 1).button.onClick.Invoke();
            UnityHost.Frame();
            Assert.Equal(Color.red, Paint(garage, 0));
            // Both the index and the colour are stored in car 0's slot.
            Assert.Equal(1, PlayerInfo.CarColorIndexes[0]);
            Assert.Equal(Color.red, PlayerInfo.CarColors[0]);

            garage.Next();
            // Car 1 keeps its own white paint, so a colour choice applies to one car only.
            Assert.Equal(Color.white, Paint(garage, 1));
            garage = Load(2);
            garage.Previous();
            Assert.Equal(Color.red, Paint(garage, 0));

            // The colour buttons start out visible. The first press hides them and sets the
            // default spray colour, and the second press shows them again with the pressed colour.
            garage.OnSprayButtonPressed();
            Assert.False(garage.colorButtons.gameObject.activeSelf);
            Assert.Equal(garage.defaultSprayColor, garage.sprayButton.color);
            garage.OnSprayButtonPressed();
            Assert.True(garage.colorButtons.gameObject.activeSelf);
            Assert.Equal(garage.pressedSprayColor, garage.sprayButton.color);
            NoExceptions();
        }

        [Fact]
        public void ALockedColourIsPreviewedWithItsDialogAndNotStored()
        {
            AvailableColors.ColorState byTime = State(Color.green, LockType.ByTime);
            byTime.lockHours = 2f;
            AvailableColors.ColorState byTimePassed = State(Color.gray, LockType.ByTime);
            byTimePassed.lockHours = 0.5f;
            // The first launch was 30 min 30 s ago. The two-hour lock on byTime therefore has 1 h
            // 29 min 30 s left, which reads as "01:29:", while the 0.5-hour lock on byTimePassed
            // has already run out.
            PlayerInfo.FirstLaunchDate = DateTime.Now.AddMinutes(-30).AddSeconds(-30).Ticks;
            GarageController2 garage = Garage(false, State(Color.white, LockType.None), State(Color.blue, LockType.ByAd), byTime,
                State(Color.red, LockType.ByDonate), State(Color.yellow, LockType.Timed), byTimePassed);
            Assert.False(Locked(garage, 5));
            Assert.StartsWith("01:29:", Button(garage, 2).timeText.text);
            GameObject[] dialogs = { garage.dialogShowVideo, garage.dialogTimeRemain };
            // Maps buttons 1 to 4 (ByAd, ByTime, ByDonate, Timed) to the dialog each should open:
            // 0 is the video dialog, 1 is the time-remaining dialog and -1 means no dialog.
            int[] shown = { 0, 1, -1, 0 };
            for (int i = 1; i <= 4; i++)
            {
                Color color = Button(garage, i).image.color;
                Button(garage, i).button.onClick.Invoke();
                // Even though the colour is locked, tapping it previews it on car 0.
                Assert.Equal(color, Paint(garage, 0));
                Assert.Equal(new[] { shown[i - 1] == 0, shown[i - 1] == 1 }, dialogs.Select(d => d.activeSelf));
                if (shown[i - 1] >= 0)
                {
                    Assert.Equal(color, dialogs[shown[i - 1]].GetComponent<DialogHolder>().image.color);
                }
                garage.OnCloseDialog();
                // The video dialog is also switched off by hand before the next button is tried.
                dialogs[0].SetActive(false);
                UnityHost.Frame();
                // After the dialog closes, car 0 goes back to white, the stored index stays 0 and
                // the button stays locked.
                Assert.Equal(Color.white, Paint(garage, 0));
                Assert.Equal(0, PlayerInfo.CurrentCarColorIndex);
                Assert.True(Locked(garage, i));
            }
            // Calling the handler directly opens the same time dialog again, showing the same time
            // left.
            garage.OnColorButtonClick(2);
            Assert.StartsWith("01:29:", garage.dialogTimeRemain.GetComponent<TimeDialogHolder>().timeRemainingText.text);
            NoExceptions();
        }

        [Theory]
        [InlineData(2)]
        [InlineData(5)]
        public void AStoredColourNoLongerAvailableFallsBackToColour0(int stored)
        {
            // Index 2 is blue, which is locked by ad, and index 5 lies past the three shipped
            // colours. In both cases white at index 0 is shown and stored instead.
            PlayerInfo.SetCarColorIndex(0, stored);
            GarageController2 garage = Garage();
            Assert.Equal(Color.white, Paint(garage, 0));
            Assert.Equal(0, PlayerInfo.CurrentCarColorIndex);
            NoExceptions();
        }

        [Fact]
        public void AWatchedVideoUnlocksTheColourForThatCar()
        {
            // The menu is loaded first so the ads path is present for the reward.
            GarageController2 garage = Garage(true);
            garage.OnColorButtonClick(2);
            garage = Load(2);
            garage.OnColorButtonClick(2);
            // Applying the reward after the click paints car 0 blue and stores index 2 as its
            // colour.
            garage.OnApplyWatchingRewardVideo();
            UnityHost.Frame();
            Assert.Equal(Color.blue, Paint(garage, 0));
            Assert.Equal(2, PlayerInfo.CurrentCarColorIndex);
            Assert.Equal(Color.blue, PlayerInfo.CarColors[0]);
            Assert.False(Locked(garage, 2));

            garage.Next();
            UnityHost.Frame();
            // On car 1 colour 2 is still locked, so the unlock belongs to car 0 alone.
            Assert.True(Locked(garage, 2));
            garage = Load(2);
            garage.Previous();
            UnityHost.Frame();
            Assert.Equal(Color.blue, Paint(garage, 0));
            Assert.False(Locked(garage, 2));
            NoExceptions();
        }

        [Fact]
        public void ATimedColourShowsItsTimeLeftAndIsRelockedWhenItEnds()
        {
            AvailableColors.ColorState timed = State(Color.green, LockType.Timed);
            // 0.025 minutes is 1.5 seconds, which the button shows as "00:01" right after
            // unlocking.
            timed.unlockedMinutes = 0.025f;
            GarageController2 garage = Garage(true, State(Color.white, LockType.None), timed);
            garage.OnColorButtonClick(1);
            garage.OnApplyWatchingRewardVideo();
            UnityHost.Frame();
            Assert.Equal(Color.green, Paint(garage, 0));
            Assert.Equal(1, PlayerInfo.CurrentCarColorIndex);
            // The unlock time stored for car 0, colour 1 falls within the last second.
            Assert.InRange(PlayerInfo.GetLastTimedRewardTime(0, 1), DateTime.Now.AddSeconds(-1).Ticks, DateTime.Now.Ticks);
            Assert.False(Locked(garage, 1));
            Assert.Equal("00:01", Button(garage, 1).timeText.text);

            // The sleep outlasts the 1.5 s unlock, and the 61 frames then give the garage time to
            // relock colour 1 and return car 0 to white.
            Thread.Sleep(1600);
            UnityHost.Frames(61);
            Assert.Equal(Color.white, Paint(garage, 0));
            Assert.Equal(0, PlayerInfo.CurrentCarColorIndex);
            Assert.True(Locked(garage, 1));
            NoExceptions();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WithNoVideoTheConnectionCheckTellsWhy(bool online)
        {
            GarageController2 garage = Garage(true);
            // Ads are unavailable here. When offline the connection check is refused, and when
            // online it is answered, and frames run until one of the two dialogs opens.
            WithoutVideo(online, () =>
            {
                garage.OnColorButtonClick(2);
                garage.OnApplyWatchingRewardVideo();
            }, () => garage.dialogNoConnection.activeSelf || garage.dialogNoVideo.activeSelf);
            // Offline shows only the no-connection dialog, and online shows only the no-video
            // dialog.
            Assert.Equal(!online, garage.dialogNoConnection.activeSelf);
            Assert.Equal(online, garage.dialogNoVideo.activeSelf);
            Assert.Equal(0, PlayerInfo.CurrentCarColorIndex);
            NoExceptions();
        }

        [Fact]
        public void ThePlateShowsTheTypedTextAndKeepsTheFinishedOneForThatCar()
        {
            GarageController2 garage = Garage();
            // Typing updates the plate at once, but only the finished text is stored for the car.
            garage.OnCarNumberChanged("AB 1");
            Assert.Equal("AB 1", Plate(garage, 0));
            garage.OnCarNumberChangeFinished("AB 12");
            garage.Next();
            // Car 1 has no stored number, so its plate is empty.
            Assert.Equal("", Plate(garage, 1));

            garage = Load(2);
            garage.Previous();
            Assert.Equal("AB 12", Plate(garage, 0));
            // After the reload the input field is also filled with car 0's stored number.
            Assert.Equal("AB 12", garage.numberField.text);
            NoExceptions();
        }
    }
}
