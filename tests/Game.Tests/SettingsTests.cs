/*
 * Tests that settings toggles switch shadows and hands, that car damage, transmission and controls
 * reach the game controller and prefs, that the chosen input type selects its radio item and input
 * prefab, and that per-layer cull distances are set on a camera. Toggles are wired to the settings
 * components by hand in each test, and components come from MenuTests.Make with setup applied
 * before activation. Level builds the MAIN-tagged object with the GUI, input, money and
 * GameController3 components that a level needs when no car is driven.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.MenuTests;

namespace Game.Tests
{
    public class SettingsTests : HostTest
    {
        static Toggle NewToggle()
        {
            return new GameObject("Toggle").AddComponent<Toggle>();
        }

        // The level's MAIN object with what GameController3 reaches when nothing is driven.
        internal static GameController3 Level()
        {
            GameObject main = new GameObject("Main");
            // Tagged MAIN so that code looking up the level's main object finds this one.
            main.tag = Constants.MAIN_TAG;
            Make<GuiController3>(g =>
            {
                g.resetBtn = new GameObject("Reset");
                g.gearUpButton = new GameObject("GearUp").AddComponent<Button>();
                g.gearDownButton = new GameObject("GearDown").AddComponent<Button>();
                g.freeCoinsDialog = new GameObject("FreeCoins");
                g.noConnectionDialog = new GameObject("NoConnection");
                g.noVideoDialog = new GameObject("NoVideo");
                // Both dialogs start hidden.
                g.noConnectionDialog.SetActive(false);
                g.noVideoDialog.SetActive(false);
            }, main);
            main.AddComponent<InputManager3>();
            main.AddComponent<PlayerMoney>();
            GameController3 game = main.AddComponent<GameController3>();
            game.onRewardVideoWatched = new UnityEvent();
            return game;
        }

        [Fact]
        public void SettingsSwitchShadowsAndHands()
        {
            Light sun = new GameObject("Sun").AddComponent<Light>();
            Toggle shadows = NewToggle();
            shadows.onValueChanged.AddListener(Make<ToggleShadows>(t => t.toggle = shadows).OnTggleStateChanged);
            Toggle hands = NewToggle();
            hands.onValueChanged.AddListener(Make<ToggleHands>(t => t.toggle = hands).OnTggleStateChanged);
            CarBehaviour car = Make<CarBehaviour>(c =>
            {
                c.leftLight = new GameObject("Left");
                c.rightLight = new GameObject("Right");
                c.frontLights = new GameObject("Front");
                c.hands = new GameObject("Hands");
            });
            UnityHost.Frame();

            // By default shadows are soft and the hands are shown; switching both toggles off
            // turns shadows off, hides the hands and stores 0.
            Assert.Equal(LightShadows.Soft, sun.shadows);
            Assert.True(car.hands.activeSelf);
            shadows.isOn = false;
            hands.isOn = false;
            Assert.Equal(LightShadows.None, sun.shadows);
            Assert.False(car.hands.activeSelf);
            // The reads default to 1, so 0 shows that a value was stored.
            Assert.Equal(0, PlayerPrefs.GetInt("Shadows", 1));
            Assert.Equal(0, PlayerPrefs.GetInt("HandsVisible", 1));
            NoExceptions();
        }

        [Fact]
        public void LevelSettingsReachTheGameController()
        {
            // With ARROWS_RIGHT as the current input type, the arrows toggle starts on.
            InputManager.CurrentInputType = InputType.ARROWS_RIGHT;
            GameController3 game = Level();
            Toggle damage = NewToggle(), manual = NewToggle(), sensor = NewToggle(), arrows = NewToggle(), wheel = NewToggle();
            ToggleCarDamage carDamage = Make<ToggleCarDamage>(t => t.toggleCarDamage = damage.gameObject);
            damage.onValueChanged.AddListener(v => carDamage.CarDamage = v);
            ToggleTransmission transmission = Make<ToggleTransmission>(t => t.toggleTransmission = manual.gameObject);
            manual.onValueChanged.AddListener(v => transmission.Transmission = v);
            ToggleControls controls = Make<ToggleControls>(t =>
            {
                t.toggleGSensor = sensor.gameObject;
                t.toggleArrows = arrows.gameObject;
                t.toggleWheel = wheel.gameObject;
            });
            UnityHost.Frame();

            // Defaults: car damage off and manual transmission on.
            Assert.False(damage.isOn);
            Assert.True(manual.isOn);
            Assert.True(arrows.isOn);
            damage.isOn = true;
            // Each OK button applies its setting: damage is switched on and stored as 1, manual
            // transmission is switched off, and control type 2 gives VISUAL_WHEEL_LEFT.
            carDamage.OnBtnOk();
            manual.isOn = false;
            transmission.OnBtnOk();
            controls.ControlType = 2;
            controls.OnBtnOkSelectedControls();
            Assert.True(game.CarDamageEnabled);
            Assert.Equal(1, PlayerPrefs.GetInt(Constants.CAR_DAMAGE_PREF));
            Assert.False(game.inputManager.ManualTransmission);
            Assert.Equal(InputType.VISUAL_WHEEL_LEFT, InputManager.CurrentInputType);
            NoExceptions();
        }

        [Fact]
        public void ControlTypeIsKeptAndItsInputCreated()
        {
            GameObject options = new GameObject("Options");
            GameObject radio = new GameObject("ControlTypes");
            for (int i = 0; i < 3; i++)
            {
                new GameObject("Item" + i).AddComponent<Image>().transform.SetParent(radio.transform);
            }
            RadioGroup group = radio.AddComponent<RadioGroup>();
            int selected = -1;
            // Records the item index that the radio group reports as selected.
            group.onSelectedItemChanged = i => selected = i;
            InputManager.CurrentInputType = InputType.VISUAL_WHEEL_RIGHT;
            InputManager manager = Make<InputManager>(m =>
            {
                m.inputOptionsGraphic = options;
                m.controlTypeRadioGroup = group;
            });
            // The current type VISUAL_WHEEL_RIGHT selects item 1, which gets the selected colour
            // while item 0 keeps the default colour.
            Assert.Equal(1, selected);
            Assert.Equal(new[] { group.defaultColor, group.selectedColor }, new[] { radio.transform.GetChild(0).GetComponent<Image>().color, radio.transform.GetChild(1).GetComponent<Image>().color });

            // After choosing ARROWS_LEFT, option 1 stores ARROWS_RIGHT under "input_type" and
            // closes the options.
            manager.OnInputTypeChanged((int)InputType.ARROWS_LEFT);
            manager.ShowControlTypeOptions();
            manager.OnInputOptionChanged(1);
            Assert.Equal((int)InputType.ARROWS_RIGHT, PlayerPrefs.GetInt("input_type"));
            Assert.False(options.activeSelf);

            Func<InputType, InputContainer.TypedPrefab> typed = t => new InputContainer.TypedPrefab { type = t, prefab = new GameObject(t.ToString()) };
            InputContainer container = Make<InputContainer>(c => c.prefabs = new[] { typed(InputType.ACCELEROMETER), typed(InputType.ARROWS_RIGHT) });
            // Of the two prefabs, only the one for the current type ARROWS_RIGHT is created; its
            // name starts with the type because Instantiate adds "(Clone)".
            Assert.Equal(1, container.transform.childCount);
            Assert.StartsWith("ARROWS_RIGHT", container.transform.GetChild(0).name);
            NoExceptions();
        }

        [Fact]
        public void CullDistancesApply()
        {
            // Layer 5 is in both masks, and the later entry's 80 wins over 50; layer 2 gets 50,
            // and layer 3, in neither mask, stays 0.
            Camera cam = Make<LayerCullDistances>(l => l.layerDistances = new[]
            {
                new LayerCullDistances.LayerDistance { mask = (1 << 2) | (1 << 5), distance = 50f },
                new LayerCullDistances.LayerDistance { mask = 1 << 5, distance = 80f }
            }).GetComponent<Camera>();
            Assert.Equal(50f, cam.layerCullDistances[2]);
            Assert.Equal(80f, cam.layerCullDistances[5]);
            Assert.Equal(0f, cam.layerCullDistances[3]);
            NoExceptions();
        }
    }
}
