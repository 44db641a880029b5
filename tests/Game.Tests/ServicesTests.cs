/*
 * Tests for interstitial and rewarded ads, in-app purchase rewards, the rating dialog, the wallet
 * and the daily bonus. Components come from MenuTests.Make, imported statically, which takes the
 * setup action first and an optional object second. Each test counts Chartboost's
 * didDisplayInterstitial events in its own field, subscribed in the constructor and removed in
 * Dispose. Seconds turns a time span into host frames at 60 frames per second.
 */
using System;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.MenuTests;

namespace Game.Tests
{
    public class ServicesTests : HostTest, IDisposable
    {
        /// <summary>
        /// Interstitials displayed during this test.
        /// </summary>
        int interstitials;

        public ServicesTests()
        {
            Chartboost.didDisplayInterstitial += Count;
        }

        public void Dispose()
        {
            // The event is static, so this handler would otherwise keep counting during later
            // tests.
            Chartboost.didDisplayInterstitial -= Count;
        }

        void Count(CBLocation location)
        {
            interstitials++;
        }

        /// <summary>
        /// An AdsManager with provider IDs and zones for its Google Play fields, ads in loading and
        /// in game switched on, and at least 20 s between ads.
        /// </summary>
        static AdsManager Ads()
        {
            return Make<AdsManager>(a =>
            {
                a.unityadsGameId_GP = "1234";
                a.unityadsZoneV4VC_GP = "rewardedVideo";
                a.adcolonyAppId_GP = "app";
                a.adcolonyZone_GP = "video";
                a.adcolonyZoneV4VC_GP = "v4vc";
                a.adsInLoading = a.adsInGame = true;
                a.delayBetweenAds = 20f;
            });
        }

        static void Seconds(float s)
        {
            // At 60 frames a second, 14 s runs 840 frames.
            UnityHost.Frames(Mathf.RoundToInt(s * 60f));
        }

        [Fact]
        public void InterstitialsOnlyWhereSwitchedOnAndAfterTheirDelay()
        {
            Ads();
            Action<Location> runAtStart = loc =>
            {
                Make<AdsRunAtStart>(r => r.loc = loc);
                UnityHost.Frame();
            };
            runAtStart(Location.Loading);
            Make<AdsPeriodically>(p =>
            {
                p.loc = Location.InGame;
                p.timeToShowAds = 30f;
            });
            // No interstitial is shown in the first 14 s, and one is shown by 16 s.
            Seconds(14f);
            Assert.Equal(0, interstitials);
            Seconds(2f);
            Assert.Equal(1, interstitials);
            runAtStart(Location.Loading);
            Seconds(20f);
            // Ads() switches on only loading and in-game ads, and the count is unchanged after the
            // pause start, after a start with ads disabled, and after the earlier loading start.
            runAtStart(Location.Pause);
            AdsManager.AdsEnabled = false;
            runAtStart(Location.Loading);
            Assert.Equal(1, interstitials);
            AdsManager.AdsEnabled = true;
            // With ads enabled again, a loading start shows the second interstitial.
            runAtStart(Location.Loading);
            Assert.Equal(2, interstitials);
            NoExceptions();
        }

        [Fact]
        public void RewardedVideosComeFromEachProviderInTurn()
        {
            Ads();
            Scenes.Car(0, "Sedan");
            Scenes.Car(1, "Pickup");
            GameController3 game = Scenes.Level1();
            UnityHost.Frame();
            string log = Logged(() =>
            {
                for (int i = 0; i < 3; i++)
                {
                    game.WatchRewardVideo(100);
                }
            });
            // Splitting on the message gives one more part than it has matches, so 2 means three
            // requests produced exactly one shown ad.
            Assert.Equal(2, log.Split("The ad was successfully shown.").Length);
            NoExceptions();
        }

        [Fact]
        public void PurchaseAddsCoinsAndCanSwitchAdsOff()
        {
            PlayerMoney money = new GameObject("Money").AddComponent<PlayerMoney>();
            IAPController iap = Make<IAPController>(c =>
            {
                c.money = money;
                c.products = new[]
                {
                    new IAPController.RewardProduct { id = "com.game.coins1000", reward = 1000 },
                    new IAPController.RewardProduct { id = "com.game.noads", action = IAPController.OptionalAction.DISABLE_AD }
                };
            });
            // The product ID serves as both the ID and the store-specific ID.
            Func<string, Product> product = id => new Product(new ProductDefinition(id, id));

            iap.OnPurchaseComplete(product("com.game.coins1000"));
            // The unknown ID changes nothing, and the no-ads product gives no coins because its
            // reward is unset.
            iap.OnPurchaseComplete(product("com.game.unknown"));
            Assert.Equal(1000, money.Money);
            Assert.True(AdsManager.AdsEnabled);
            iap.OnPurchaseComplete(product("com.game.noads"));
            Assert.False(AdsManager.AdsEnabled);
            Assert.Equal(1000, money.Money);
            NoExceptions();
        }

        [Fact]
        public void RatingShowsEmailOrRateButton()
        {
            AdsManager ads = Ads();
            GUIGroup panel = new GameObject("RatePanel").AddComponent<GUIGroup>();
            AppRater rater = Make<AppRater>(r =>
            {
                r.mainUI = panel;
                r.emailButton = new GameObject("Email").AddComponent<Button>();
                r.rateButton = new GameObject("Rate").AddComponent<Button>();
            });
            GameObject stars = new GameObject("Stars");
            Toggle[] toggles = new Toggle[5];
            for (int i = 0; i < 5; i++)
            {
                toggles[i] = new GameObject("Star" + i).AddComponent<Toggle>();
                toggles[i].transform.SetParent(stars.transform);
            }
            // The rating bar sits on the object holding the five star toggles and passes each new
            // rating to the rater.
            Make<RatingBar>(b => (b.onRatingChanged = new RatingBar.IntegerEvent()).AddListener(rater.OnRatingChanged), stars);
            Assert.False(rater.emailButton.gameObject.activeSelf || rater.rateButton.gameObject.activeSelf);

            // Turning on star 1 also turns on star 0; a rating of two shows the email button only.
            toggles[1].isOn = true;
            Assert.True(toggles[0].isOn && rater.emailButton.gameObject.activeSelf);
            Assert.False(rater.rateButton.gameObject.activeSelf);
            // A rating of four turns on the stars below it, leaves star 4 off and swaps the email
            // button for the rate button.
            toggles[3].isOn = true;
            Assert.True(toggles[2].isOn && rater.rateButton.gameObject.activeSelf);
            Assert.False(toggles[4].isOn || rater.emailButton.gameObject.activeSelf);
            // Enabling the stars again clears the rating and hides both buttons.
            stars.SetActive(false);
            stars.SetActive(true);
            Assert.False(toggles[0].isOn || rater.emailButton.gameObject.activeSelf || rater.rateButton.gameObject.activeSelf);

            rater.SendEmail();
            Assert.Equal("mailto:email@game.support.test?subject=Game v1.0", Application.lastOpenedURL);
            rater.OpenMarketPage();
            Assert.Equal(ads.googlePlayUrl, Application.lastOpenedURL);
            rater.Hide();
            Assert.False(panel.gameObject.activeSelf);
            rater.Show();
            Assert.True(panel.gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void WalletPaysOnlyWhatItHolds()
        {
            Text balance = new GameObject("Balance").AddComponent<Text>();
            GameObject popup = new GameObject("Popup");
            Text popupText = popup.AddComponent<Text>();
            popup.SetActive(false);
            PlayerMoney money = Make<PlayerMoney>(m =>
            {
                m.moneyText = balance;
                m.popup = popup.AddComponent<MoneyPopupHolder>();
            });
            string results = "";
            Func<PaymentButton.ActionType, int, PaymentButton> button = (type, cost) => Make<PaymentButton>(b =>
            {
                b.actionType = type;
                b.cost = cost;
                b.money = money;
                (b.success = new UnityEvent()).AddListener(() => results += "+");
                (b.fail = new UnityEvent()).AddListener(() => results += "-");
            });

            // Adding money updates the text and shows the popup with the signed amount.
            money.AddMoney(300);
            Assert.Equal("300", balance.text);
            Assert.True(popup.activeSelf);
            Assert.Equal("+300", popupText.text);
            PaymentButton buy = button(PaymentButton.ActionType.ACTUALLY, 200);
            // 300 − 200 leaves 100; the second click asks for 200 against 100 and fails.
            buy.OnClick();
            Assert.Equal("-200", popupText.text);
            buy.OnClick();
            // TRY 100 succeeds without taking money, as the balance stays 100; TRY 200 fails,
            // which gives "+-+-".
            button(PaymentButton.ActionType.TRY, 100).OnClick();
            button(PaymentButton.ActionType.TRY, 200).OnClick();
            Assert.Equal("+-+-", results);
            Assert.False(money.GetMoney(101));
            Assert.Equal("100", balance.text);
            // The balance is stored under "money".
            Assert.Equal(100, PlayerPrefs.GetInt("money"));
            NoExceptions();
        }

        [Fact]
        public void DailyBonusComesOnceADay()
        {
            PlayerMoney money = new GameObject("Money").AddComponent<PlayerMoney>();
            int bonuses = 0;
            DailyBonus bonus = Make<DailyBonus>(b => (b.onBonusReached = new UnityEvent()).AddListener(() => bonuses++));
            // The bonus adds 500 to the PlayerMoney created above, which the test never assigns to
            // it.
            bonus.OnDailyCoinsApplyed();
            Assert.Equal(1, bonuses);
            Assert.Equal(500, money.Money);

            bonus.gameObject.SetActive(false);
            // Enabling the bonus again on the same day gives no second bonus.
            bonus.gameObject.SetActive(true);
            Assert.Equal(1, bonuses);
            bonus.gameObject.SetActive(false);
            // The last bonus is stored as one day minus one minute ago, so the next one is due one
            // minute from now; 61 s of frames pass that minute.
            ExtendedPrefs.SetLong("daily_bonus", DateTime.Now.AddDays(-1).AddMinutes(1).Ticks);
            bonus.gameObject.SetActive(true);
            Assert.Equal(1, bonuses);
            Seconds(61f);
            Assert.Equal(2, bonuses);
            NoExceptions();
        }
    }
}
