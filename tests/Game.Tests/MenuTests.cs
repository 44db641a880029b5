/*
 * Tests of the main menu and its loading path, built either from hand-made objects through Make or
 * from the small scenes that Scenes registers with the host. They cover first-launch player data,
 * scene buttons, market-dependent links, the scene loader with and without its preloader, the
 * loading screen waiting on an interstitial, and localized text. Results are read from
 * SceneManager, Application.lastOpenedURL and quitRequested, PlayerInfo, PlayerPrefs and the
 * console output.
 */
using System;
using System.Collections.Generic;
using ChartboostSDK;
using OG;
using OG.Locale;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : HostTest
    {
        [Fact]
        public void FirstLaunchPreparesThePlayersData()
        {
            // Three car assets with ids 0 to 2 are registered under Cars/, and the first-launch
            // data is expected to be sized for exactly these three cars.
            for (int id = 0; id < 3; id++)
            {
                GameObject car = new GameObject("Car" + id);
                car.AddComponent<CarDataHolder>().ID = id;
                UnityHost.RegisterAsset("Cars/Car" + id, car);
            }
            GameObject menu = new GameObject("Menu");
            // The menu object stays inactive until btnTryOurGames is assigned, so the field is
            // already set when the controller wakes.
            menu.SetActive(false);
            MainMenuController controller = menu.AddComponent<MainMenuController>();
            controller.btnTryOurGames = new GameObject("TryOurGames");
            menu.SetActive(true);
            UnityHost.Frame();

            Assert.Equal(3, PlayerInfo.CarColors.Length);
            Assert.Equal(3, PlayerInfo.CarColorIndexes.Length);
            // Every car's plate starts as "PLAYER".
            Assert.Equal(new[] { "PLAYER", "PLAYER", "PLAYER" }, PlayerInfo.CarNumbers);
            Assert.InRange(PlayerInfo.FirstLaunchDate, DateTime.Now.AddMinutes(-1).Ticks, DateTime.Now.Ticks);
            NoExceptions();
        }

        // An inactive object gets its component and fields before Awake, as a scene loads it.
        internal static T Make<T>(Action<T> setup = null, GameObject go = null) where T : Component
        {
            go = go ?? new GameObject(typeof(T).Name);
            bool active = go.activeSelf;
            // The object is made inactive before the component is added, and its earlier active
            // state is restored only after setup has run. An object passed in inactive therefore
            // stays inactive.
            go.SetActive(false);
            T c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(active);
            return c;
        }

        static MainMenuController Menu(string vk = "https://vk.com/group", string fb = "https://fb.com/group")
        {
            return Make<MainMenuController>(m =>
            {
                // The play and free-ride buttons both lead to LEVEL_1.
                m.playLevel = m.freeRideLevel = OGScene.LEVEL_1;
                m.garageLevel = OGScene.GARAGE;
                m.btnTryOurGames = new GameObject("TryOurGames");
                m.vkLink = vk;
                m.fbLink = fb;
            });
        }

        static void Scenes()
        {
            // Build indices 1 to 4 are used, with "Level" at 4. The Preview scene holds a
            // SceneLoader for the preloader path.
            UnityHost.RegisterScene(1, "Menu", () => Menu());
            UnityHost.RegisterScene(2, "Garage", () => new GameObject("Garage"));
            UnityHost.RegisterScene(3, "Preview", () => new GameObject("Preloader").AddComponent<SceneLoader>());
            UnityHost.RegisterScene(4, "Level", () => new GameObject("Level"));
        }

        [Fact]
        public void MenuButtonsLoadTheirScene()
        {
            Scenes();
            SceneManager.LoadScene(1);
            UnityHost.Frame();
            UnityEngine.Object.FindObjectOfType<MainMenuController>().OnBtnFreeRide();
            // Three frames leave room for the load to pass through the Preview scene before index
            // 4 is checked.
            UnityHost.Frames(3);

            Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
            NoExceptions();
        }

        [Fact]
        public void MenuLinksFollowTheMarket()
        {
            AdsManager ads = Make<AdsManager>(a =>
            {
                a.market = Market.Amazon;
                a.amazonUrl = "amzn://apps/android?p=game";
                a.profileAmazonUrl = "amzn://apps/android?s=developer";
            });
            // A MarketObject whose markets are never set is expected to hide itself, while the one
            // listing Amazon stays active.
            GameObject googleOnly = new GameObject("RateOnGooglePlay");
            googleOnly.AddComponent<MarketObject>();
            MarketObject amazon = Make<MarketObject>(m => m.markets = new List<Market> { Market.Amazon });
            // The Facebook link is left empty to exercise the undefined-link case.
            MainMenuController menu = Menu(fb: "");
            UnityHost.Frame();

            Assert.False(menu.btnTryOurGames.activeSelf);
            Assert.False(googleOnly.activeSelf);
            Assert.True(amazon.gameObject.activeSelf);
            menu.OnBtnRate();
            Assert.Equal(ads.amazonUrl, Application.lastOpenedURL);
            menu.OnBtnMore();
            Assert.Equal(ads.profileAmazonUrl, Application.lastOpenedURL);
            menu.OnBtnVk();
            Assert.Equal("https://vk.com/group", Application.lastOpenedURL);
            // Clearing the URL first means a null afterwards proves that OnBtnFb opened nothing
            // and only logged the message.
            Application.lastOpenedURL = null;
            Assert.Contains("Social Group Link not defined", Logged(menu.OnBtnFb));
            Assert.Null(Application.lastOpenedURL);
            menu.OnBtnExit();
            Assert.True(Application.quitRequested);
            NoExceptions();
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void SceneLoaderLoadsWithAndWithoutThePreloader(bool preloader, bool async)
        {
            Scenes();
            // Every combination of the flags is expected to reach build index 4 after a single
            // frame.
            SceneLoader.LoadScene(OGScene.LEVEL_1, preloader, async);
            UnityHost.Frame();

            Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
            NoExceptions();
        }

        [Fact]
        public void LoadingScreenWaitsWhileAnInterstitialIsShown()
        {
            Scenes();
            AdsManager ads = new GameObject("Ads").AddComponent<AdsManager>();
            PlayerPrefs.SetString(Constants.SCENE_TO_LOAD_PREF, "Level");
            Make<LevelLoader>(l => l.minSeconds = 1f);
            UnityHost.Frame();
            // The interstitial events are sent to the AdsManager as messages named after its
            // callbacks.
            ads.SendMessage("didDisplayInterstitial", CBLocation.Default);
            UnityHost.Frames(120);

            // Even after 120 frames, well past minSeconds, no scene has loaded while the
            // interstitial is open.
            Assert.Equal(-1, SceneManager.GetActiveScene().buildIndex);
            ads.SendMessage("didCloseInterstitial", CBLocation.Default);
            UnityHost.Frames(2);
            Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
            NoExceptions();
        }

        [Fact]
        public void MenuTextFollowsTheChosenLanguage()
        {
            // An unsupported system language such as German falls back to English.
            Application.systemLanguage = SystemLanguage.German;
            Assert.Equal(SystemLanguage.English, LangManager.CurrentLanguage);
            Application.systemLanguage = SystemLanguage.Russian;
            LangManager lang = new GameObject("Lang").AddComponent<LangManager>();
            LocalizedText play = Make<LocalizedText>(t => t.id = "play");
            Dropdown dropdown = new GameObject("Language").AddComponent<Dropdown>();
            dropdown.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("English"), new Dropdown.OptionData("Русский") };
            Make<LanguageDropDown>(d => d.langManager = lang, dropdown.gameObject);
            UnityHost.Frame();
            // The system language is switched back after the first frame, and the text stays
            // Russian, so the language was chosen once at start.
            Application.systemLanguage = SystemLanguage.English;

            Assert.Equal("Играть", play.text);
            Assert.Equal(1, dropdown.value);
            // Choosing English from the dropdown relocalizes the text and saves the enum value
            // under the "language" PlayerPrefs key.
            dropdown.value = 0;
            Assert.Equal("Play", play.text);
            Assert.Equal((int)SystemLanguage.English, PlayerPrefs.GetInt("language", -1));
            NoExceptions();
        }
    }
}
