/*
 * Tests for a car salon added to level 1, which sells a car named Pickup for a charge made through
 * a PaymentButton. After purchase the car waits out a delivery time kept in ExtendedPrefs under
 * car_bought, then moves to garage place 1. The tests rewrite that stored time to shorten the wait
 * and count the placedToGarage and alreadyBought events. They also read Console output captured in
 * log, and Dispose restores the previous writer.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Level 1's car salon: buying, the delivery wait and skipping it by a video (issue 7).
    public class SalonTests : HostTest, IDisposable
    {
        /// <summary>
        /// Keeps the writer that was active before the constructor, so Dispose can put it back.
        /// </summary>
        readonly TextWriter console = Console.Out;
        readonly StringWriter log = new StringWriter();
        /// <summary>
        /// Raised by the listeners that Salon attaches to the salon's events.
        /// </summary>
        int placed, alreadyBought;

        public SalonTests()
        {
            Console.SetOut(log);
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        [Fact]
        public void ABoughtCarIsDeliveredWhenItsWaitEndsAndKeepsItsTimerMeanwhile()
        {
            // 5000 is short of the 12000 total, so the first click only shows costUI and stores
            // nothing. With 15000 the purchase goes through and leaves 3000.
            PlayerPrefs.SetInt("money", 5000);
            SalonCarController salon = Salon();
            SalonCarInfoHolder info = salon.carInfoHolder;
            salon.OnEnter();
            Assert.Equal(new[] { "Pickup", "10000", "2000", "12000" }, new[] { info.nameText.text, info.carCostText.text, info.garageCostText.text, info.totalCostText.text });
            Assert.Same(salon.carIcon, info.previewImage.sprite);
            info.paymentButton.OnClick();
            Assert.True(info.costUI.activeSelf);
            Assert.False(PlayerPrefs.HasKey("car_bought"));
            PlayerPrefs.SetInt("money", 15000);
            info.paymentButton.OnClick();
            Assert.Equal(3000, PlayerPrefs.GetInt("money"));
            Assert.True(!info.costUI.activeSelf && info.waitUI.activeSelf && !salon.garageHolder.gameObject.activeSelf);
            UnityHost.Frames(2);
            // Two frames into the 61-second wait, the timer reads 1:00.
            Assert.Equal("1:00", info.waitTimer.text);

            // A pending purchase survives hiding: on re-enable the salon shows the pending holder
            // and hides the garage holder again.
            salon.OnExit();
            salon.gameObject.SetActive(false);
            salon.garageHolder.gameObject.SetActive(true);
            salon.gameObject.SetActive(true);
            Assert.True(salon.pendingHolder.gameObject.activeSelf && !salon.garageHolder.gameObject.activeSelf);
            // Setting car_bought to 5.9 s ahead shows 0:05 without placing the car. Setting it to
            // now delivers the car within 70 frames.
            ExtendedPrefs.SetLong("car_bought", DateTime.UtcNow.AddSeconds(5.9).Ticks);
            UnityHost.Frames(40);
            Assert.Equal("0:05", salon.pendingHolder.timerText.text);
            Assert.Equal(0, placed);
            ExtendedPrefs.SetLong("car_bought", DateTime.UtcNow.Ticks);
            UnityHost.Frames(70);
            Assert.True(salon.garageHolder.gameObject.activeSelf && !salon.pendingHolder.gameObject.activeSelf);
            // Delivery raises placedToGarage once, and through ApplyTargetPosition this stores
            // position 1 under the holder's prefs tag. It also raises alreadyBought once.
            Assert.Equal(new[] { 1, 1 }, new[] { placed, alreadyBought });
            Assert.Equal(1, PlayerPrefs.GetInt("garage_position_salon"));
            salon.OnEnter();
            Assert.Equal(new[] { true, false, false }, new[] { info.deliveredUI.activeSelf, info.costUI.activeSelf, info.waitUI.activeSelf });
            NoExceptions();
        }

        [Fact]
        public void WatchingTheVideoDeliversAPendingCarAtOnce()
        {
            PlayerPrefs.SetInt("money", 10000);
            GameObject ads = new GameObject("AdsManager");
            ads.SetActive(false);
            // The ads manager is configured while inactive, so its settings are in place when
            // activation runs its startup.
            AdsManager manager = ads.AddComponent<AdsManager>();
            manager.market = Market.GooglePlay;
            manager.adcolonyAppId_GP = manager.unityadsGameId_GP = "example";
            manager.adcolonyZone_GP = "zone";
            manager.adcolonyZoneV4VC_GP = manager.unityadsZoneV4VC_GP = "rewardedVideo";
            ads.SetActive(true);
            SalonCarController salon = Salon();
            salon.OnEnter();
            salon.carInfoHolder.paymentButton.OnClick();
            Assert.Equal(0, placed);
            // The skip button delivers at once, with no wait, and the reward is reported on
            // Console.
            salon.carInfoHolder.OnSkipButtonClick();
            Assert.Equal(1, placed);
            Assert.True(salon.garageHolder.gameObject.activeSelf && salon.carInfoHolder.deliveredUI.activeSelf);
            Assert.Contains("Flurry event: SKIP_DELIVERY_REWARD_WATCHED", log.ToString());
            NoExceptions();
        }

        [Fact]
        public void ThePendingButtonOpensTheSalonOnceAfterTheSalonWasShownAgain()
        {
            PlayerPrefs.SetInt("money", 15000);
            SalonCarController salon = Salon();
            // The salon is re-shown before the pending button is used, and one payment afterwards
            // must log "Car bought" exactly once.
            salon.gameObject.SetActive(false);
            salon.gameObject.SetActive(true);
            salon.pendingHolder.button.onClick.Invoke();
            salon.carInfoHolder.paymentButton.OnClick();
            Assert.Single(log.ToString().Split('\n'), l => l.Contains("Car bought"));
            NoExceptions();
        }

        // Level 1 with a salon selling a car that is delivered into garage place 1.
        SalonCarController Salon()
        {
            Scenes.Car(0, "Sedan");
            GameController3 gc = Scenes.Level1();
            GameObject car = new GameObject("SalonCar");
            car.AddComponent<CarDataHolder>().carName = "Pickup";
            GarageHolder holder = car.AddComponent<GarageHolder>();
            holder.PrefsTag = "garage_position_salon";
            holder.targetPosition = 1;
            SalonCarController salon = ServiceTests.Make<SalonCarController>(null, s =>
            {
                s.garageHolder = holder;
                s.garageController = gc.garageController;
                s.gameController = gc;
                s.carName = "Pickup";
                // A wait of 61 seconds is what shows as 1:00 just after buying.
                s.waitSeconds = 61;
                s.carIcon = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), Vector2.zero);
                s.pendingHolder = ServiceTests.Make<PendingCarInfoHolder>(s.transform);
                s.carInfoHolder = ServiceTests.Make<SalonCarInfoHolder>(s.transform, i => i.paymentButton = ServiceTests.Make<PaymentButton>(i.transform, p =>
                {
                    p.money = gc.GetComponent<PlayerMoney>();
                    // OnBuyButtonClick runs only on a successful charge, so a failed payment buys
                    // nothing.
                    p.success.AddListener(i.OnBuyButtonClick);
                }));
                // Listeners run in order, so the car's garage position is applied before the
                // placed counter is raised.
                s.placedToGarage.AddListener(holder.ApplyTargetPosition);
                s.placedToGarage.AddListener(() => placed++);
                s.alreadyBought.AddListener(() => alreadyBought++);
            });
            // One frame lets the new components run Start before the test uses the salon.
            UnityHost.Frame();
            return salon;
        }
    }
}
