/*
 * Host tests for the town's road, trigger, door, audio, UI and lighting components, each building
 * its GameObjects by hand. Trigger and collision callbacks are delivered with SendMessage rather
 * than through real physics contacts, so a test decides exactly which collider arrives, and in
 * what order. Time moves only through UnityHost frames, so the waits are counted in frames; at the
 * default 1/60 s a frame, 60 frames make one second. The small helpers create bodies on chosen
 * layers and tags, count UnityEvent raises, and prepare trigger invokers, and every test ends by
 * checking that no exceptions were raised.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests;

public class TownTests : HostTest
{
    static GameObject Off(string name, GameObject parent = null) { return DrivingTests.Off(name, parent); }

    /// <summary>
    /// Adds a BoxCollider on a new object, or on an inactive child of parent, and sets its layer
    /// and tag, the two things the components under test filter on.
    /// </summary>
    static Collider Body(string name, int layer, string tag = "Untagged", GameObject parent = null)
    {
        var c = (parent ? Off(name, parent) : new GameObject(name)).AddComponent<BoxCollider>();
        c.gameObject.layer = layer;
        c.tag = tag;
        return c;
    }

    /// <summary>
    /// Sends each message in order with the same collider, standing in for that sequence of physics
    /// callbacks.
    /// </summary>
    static void Send(Component to, Collider c, params string[] messages)
    {
        foreach (string m in messages) to.SendMessage(m, c);
    }

    // Job 6: a traffic car on its path stops while something of its layers stays in front of it and drives on 2.1 s after it has gone.
    [Fact]
    public void TrafficWaitsWhileSomethingIsInFront()
    {
        var path = new GameObject("Path").AddComponent<SWS.PathManager>();
        path.waypoints = new[] { new GameObject("A").transform, new GameObject("B").transform };
        path.waypoints[1].position = new Vector3(0f, 0f, 100f);
        var car = Off("TrafficCar");
        var move = car.AddComponent<SWS.splineMove>();
        move.pathContainer = path;
        move.speed = 10f;
        var wheel = DrivingTests.Add<TrafficWheel>("Wheel", car);
        wheel.wheelDirection = Vector3.right;
        var sensor = DrivingTests.Add<TrafficCollision>("Sensor", car);
        // The mask holds layer 8 only, so the Pedestrian on layer 0 must leave the tween playing
        // and the Blocker on layer 8 must stop it.
        sensor.collisionMask = 1 << 8;
        sensor.trafficWheels = new[] { wheel };
        car.SetActive(true);
        UnityHost.Frames(30);
        // 30 frames at 1/60 s at a speed of 10 move the car 30 × (1/60) × 10 = 5 units along z.
        Assert.Equal(5f, car.transform.position.z, 1);
        Send(sensor, Body("Pedestrian", 0), "OnTriggerStay");
        Assert.True(move.tween.IsPlaying());
        Collider blocker = Body("Blocker", 8);
        Send(sensor, blocker, "OnTriggerStay");
        Assert.True(!move.tween.IsPlaying() && wheel.Stoped);
        Vector3 stoppedAt = car.transform.position;
        Quaternion wheelAt = wheel.transform.localRotation;
        UnityHost.Frames(30);
        // The 2.1 s wait counts from the exit, so the 30 frames before it are not part of the
        // delay.
        Send(sensor, blocker, "OnTriggerExit");
        // 120 frames are 2.0 s, still short of 2.1 s, so the car and the wheel must not have moved
        // yet.
        UnityHost.Frames(120);
        Assert.True(car.transform.position == stoppedAt && wheel.transform.localRotation == wheelAt);
        // After 10 more frames, 130 frames, or about 2.17 s, have passed since the exit, which is
        // beyond 2.1 s, so the tween and the wheel must be running again.
        UnityHost.Frames(10);
        Assert.False(!move.tween.IsPlaying() || wheel.Stoped);
        Assert.True(car.transform.position.z > stoppedAt.z && wheel.transform.localRotation != wheelAt);
        NoExceptions();
    }

    // Job 6: road zones switch the blinkers of a car whose body enters on their layers; a traffic light hit by the player falls, once.
    [Fact]
    public void RoadZonesSwitchBlinkersAndTheTrafficLightFalls()
    {
        var car = Off("Car");
        var behaviour = car.AddComponent<CarBehaviour>();
        behaviour.leftLight = Off("Left", car);
        behaviour.rightLight = Off("Right", car);
        behaviour.frontLights = Off("Front", car);
        Collider body = Body("Body", 9, "Player", car);
        car.SetActive(true);
        var left = new GameObject("TurnLeft").AddComponent<BlinkerEnabler>();
        var right = new GameObject("TurnRight").AddComponent<BlinkerEnabler>();
        // Both zones react only to layer 9, the layer of the car's Body collider, so the layer-0
        // Other collider must leave the blinker off.
        left.collisionMask = right.collisionMask = 1 << 9;
        right.direction = BlinkerDirection.RIGHT;
        UnityHost.Frame();
        Send(left, Body("Other", 0, "Untagged", car), "OnTriggerEnter");
        Assert.False(behaviour.LeftLightActive);
        Send(left, body, "OnTriggerEnter");
        Assert.True(behaviour.LeftLightActive && behaviour.leftLight.activeSelf);
        // Entering the right zone must also turn the left blinker off, so at most one blinker is
        // on at a time.
        Send(right, body, "OnTriggerEnter");
        Assert.True(behaviour.RightLightActive && behaviour.rightLight.activeSelf && !behaviour.LeftLightActive && !behaviour.leftLight.activeSelf);
        Send(right, body, "OnTriggerExit");
        Assert.False(behaviour.RightLightActive || behaviour.rightLight.activeSelf);

        var light = new GameObject("Svetofor", typeof(svetofor));
        // A collision with the Bus, a layer-0 and untagged body, must not make the light fall, so
        // no Rigidbody appears.
        light.SendMessage("OnCollisionEnter", new Collision(Body("Bus", 0)));
        Assert.Null(light.GetComponent<Rigidbody>());
        light.SendMessage("OnCollisionEnter", new Collision(body));
        // A second hit from the player must not add another Rigidbody; Single proves the fall
        // happened exactly once.
        light.SendMessage("OnCollisionEnter", new Collision(body));
        Assert.Single(light.GetComponents<Rigidbody>());
        NoExceptions();
    }

    /// <summary>
    /// Returns an array that keeps counting as the events fire, with one slot per event. The copy
    /// into k matters: a lambda that captured i would see its final value, events.Length, and index
    /// past the end.
    /// </summary>
    static int[] Count(params UnityEvent[] events)
    {
        int[] n = new int[events.Length];
        for (int i = 0; i < events.Length; i++)
        {
            int k = i;
            events[i].AddListener(() => n[k]++);
        }
        return n;
    }

    /// <summary>
    /// Each of the three events gets a fresh UnityEvent, so the tests can add listeners to it and
    /// count its raises.
    /// </summary>
    static T Invoker<T>(string name) where T : TriggerInvoker
    {
        var t = new GameObject(name).AddComponent<T>();
        t.enter = new UnityEvent();
        t.stay = new UnityEvent();
        t.exit = new UnityEvent();
        return t;
    }

    // Job 6: trigger invokers raise their events for the tag or layers they filter (the speed breakers dance for a while), the second
    // one its Excluded events for its listed objects; a triggered object swaps its two sets while the player is inside.
    [Fact]
    public void TriggerInvokersRaiseTheirEventsForTheirFilters()
    {
        string[] all = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" };
        Collider player = Body("Player", 0, "Player"), other = Body("Other", 8);
        var byTag = Invoker<TriggerInvoker>("Breakers");
        var brakers = byTag.gameObject.AddComponent<BrakersController>();
        brakers.dancingTime = 1f;
        brakers.onBrakersStartDancing = new UnityEvent();
        brakers.onBrakersStopDancing = new UnityEvent();
        int[] dancing = Count(brakers.onBrakersStartDancing, brakers.onBrakersStopDancing);
        byTag.enter.AddListener(brakers.OnBrakersActivated);
        int[] tagged = Count(byTag.enter, byTag.stay, byTag.exit);
        // Other is on layer 8 but untagged, so the tag-filtered invoker must ignore it; only the
        // player's three messages are counted.
        Send(byTag, other, all);
        Send(byTag, player, all);
        Assert.Equal(new[] { 1, 1, 1 }, tagged);
        Assert.Equal(new[] { 1, 0 }, dancing);
        // 65 frames are about 1.08 s, just past dancingTime of 1 s, so the stop event must have
        // fired once by now.
        UnityHost.Frames(65);
        Assert.Equal(new[] { 1, 1 }, dancing);

        var byLayer = Invoker<TriggerInvoker2>("Zone");
        byLayer.type = TriggerInvoker.Type.LAYER;
        byLayer.mask = 1 << 8;
        byLayer.enterExcluded = new UnityEvent();
        byLayer.stayExcluded = new UnityEvent();
        byLayer.exitExcluded = new UnityEvent();
        var own = new GameObject("OwnCar");
        byLayer.excludeChildrens.Add(own.transform);
        int[] counts = Count(byLayer.enter, byLayer.stay, byLayer.exit, byLayer.enterExcluded, byLayer.stayExcluded, byLayer.exitExcluded);
        // With mask 1 << 8, Other raises the normal events, the layer-0 player raises nothing, and
        // OwnBody, a layer-8 body under the excluded OwnCar, raises only the Excluded set, which
        // gives one raise on each of the six events.
        foreach (Collider c in new[] { other, player, Body("OwnBody", 8, "Untagged", own) }) Send(byLayer, c, all);
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, counts);

        var house = Off("House").AddComponent<TriggeredObject>();
        GameObject inside = new GameObject("Inside"), roof = Off("Roof");
        house.triggeredObjects = new[] { inside };
        house.triggeredObjectsToDisable = new[] { roof };
        house.gameObject.SetActive(true);
        // After one frame the house shows its starting state: the objects for inside are hidden
        // and the roof is visible.
        UnityHost.Frame();
        Assert.True(!inside.activeSelf && roof.activeSelf);
        // Only the player swaps the sets; the untagged Other entering changes nothing.
        Send(house, other, "OnTriggerEnter");
        Assert.False(inside.activeSelf);
        Send(house, player, "OnTriggerEnter");
        Assert.True(inside.activeSelf && !roof.activeSelf);
        Send(house, player, "OnTriggerExit");
        Assert.True(!inside.activeSelf && roof.activeSelf);
        NoExceptions();
    }

    // Job 6: a tap on a door (a click through the gesture detector, or a touch ending high enough) swings it open, once even after the
    // camera's activator was switched off and on, and the next closes it; a touch is taken once, however many physics steps
    // its frame runs; a locked car hides its doors from taps; a transform holder takes its parent transform's target.
    [Fact]
    public void DoorsOpenAndCloseOnInteraction()
    {
        new GameObject("UI", typeof(OG.GestureDetector));
        var cam = Off("Camera");
        // The camera sits 1.5 units in front of the door at the door's height, so a tap at the
        // centre of the screen lands on the door's 1 × 2 collider.
        cam.transform.position = new Vector3(0f, 1f, -1.5f);
        var activator = cam.AddComponent<InteractiveObjectsActivator>();
        cam.SetActive(true);
        // Switching the activator off and back on before the tap is how the test checks that
        // re-enabling does not register the door a second time; taps must still be 1.
        activator.enabled = false;
        activator.enabled = true;
        var car = Off("Car");
        var door = Off("Door", car);
        door.transform.localPosition = new Vector3(0f, 1f, 0f);
        door.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.1f);
        var hinge = door.AddComponent<InteractiveTransform>();
        hinge.targetRotation = new Vector3(0f, 90f, 0f);
        hinge.interactInDefault = new UnityEvent();
        hinge.interactInTarget = new UnityEvent();
        var handle = door.AddComponent<InteractiveObject>();
        handle.interaction = new InteractiveObject.Interaction();
        // The hinge and the counter both listen to the same interaction, so every accepted tap
        // both moves the door and adds to taps.
        handle.interaction.AddListener(hinge.Interact);
        int taps = 0;
        handle.interaction.AddListener(() => taps++);
        var holder = Off("Holder", car).AddComponent<InteractiveTransformHolder>();
        holder.parentTransform = hinge;
        var locker = car.AddComponent<DoorLocker>();
        locker.interactiveObjects = new[] { door };
        car.SetActive(true);
        var centre = new Vector3(Screen.width / 2f, Screen.height / 2f);
        DrivingTests.Drag(centre, centre);
        UnityHost.Frames(60);
        Assert.True(Mathf.Round(door.transform.localEulerAngles.y) == 90f && !hinge.IsInDefaultPosition && taps == 1);
        Assert.Equal(hinge.targetRotation, holder.rotation);
        // A touch that ends at y = 100 is too low on the screen to count, so only the following
        // touch at the centre may close the door.
        Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(centre.x, 100f) });
        UnityHost.Frames(2);
        Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = centre });
        UnityHost.Frames(2);
        // Clearing the touches keeps the last ended touch from being read again while the door
        // swings back.
        Input.SetTouches();
        UnityHost.Frames(60);
        Assert.True(Mathf.Round(door.transform.localEulerAngles.y) == 0f && hinge.IsInDefaultPosition);
        // With the locker off, the door object is hidden, so the drag that follows must not reach
        // it, and the angle stays at 0 after the locker is back on.
        locker.enabled = false;
        Assert.False(door.activeSelf);
        DrivingTests.Drag(centre, centre);
        locker.enabled = true;
        UnityHost.Frames(60);
        Assert.Equal(0f, Mathf.Round(door.transform.localEulerAngles.y));
        taps = 0;
        // At a fixed step of 0.005 s, one 1/60 s frame runs about 3.3 physics steps, yet the
        // single ended touch must still count once.
        Time.fixedDeltaTime = 0.005f;
        Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = centre });
        UnityHost.Frame();
        Assert.Equal(1, taps);
        NoExceptions();
    }

    /// <summary>
    /// A clip of 60 samples at 60 Hz lasts exactly one second, which is 60 frames at the default
    /// frame time.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 60, 1, 60, false); }

    // Job 6: the car radio plays its playlist track after track and its button switches it; the music manager goes on to its next track
    // when one ends, and stays stopped when stopped until played again.
    [Fact]
    public void MusicPlaysThroughItsPlaylistAndTheRadioSwitches()
    {
        var player = Off("Radio").AddComponent<MusicPlayer>();
        player.playlist = new[] { Clip("A"), Clip("B") };
        player.enableEvent = new BoolEvent();
        bool on = false;
        player.enableEvent.AddListener(v => on = v);
        player.gameObject.SetActive(true);
        var source = player.GetComponent<AudioSource>();
        UnityHost.Frame();
        Assert.True(on && source.isPlaying && source.clip.name == "A");
        // 65 frames are past the 1 s length of A, so B must be playing now; 60 more frames, about
        // 2.08 s in all, wrap the list back to A.
        UnityHost.Frames(65);
        Assert.Equal("B", source.clip.name);
        UnityHost.Frames(60);
        Assert.Equal("A", source.clip.name);
        player.SwitchEnableState();
        player.SwitchEnableState();
        Assert.False(on || player.enabled || source.enabled);
        UnityHost.Frames(40);
        player.SwitchEnableState();
        Assert.True(on && player.enabled && source.enabled);

        var music = Off("Music").AddComponent<StaticSoundManager>();
        music.musicLoop = new[] { Clip("M1"), Clip("M2") };
        music.gameObject.SetActive(true);
        UnityHost.Frame();
        Assert.True(StaticSoundManager.Instance == music && music.Audio.isPlaying && music.Audio.clip.name == "M1");
        UnityHost.Frames(65);
        Assert.True(music.Audio.isPlaying && music.Audio.clip.name == "M2");
        // After a stop, the clip stays on M2 and does not play, so a stopped manager must not go
        // on to its next track.
        music.Stop();
        UnityHost.Frames(2);
        Assert.True(!music.Audio.isPlaying && music.Audio.clip.name == "M2");
        music.Play();
        // Once it plays again, M2 runs to its end and the list wraps round to M1.
        UnityHost.Frames(65);
        Assert.Equal("M1", music.Audio.clip.name);
        NoExceptions();
    }

    // Job 6: the music manager plays the lone clip its source holds; a new scene's manager that overrides the music plays its list at once.
    [Fact]
    public void MusicManagerPlaysItsClipAndANewScenesList()
    {
        var music = Off("Music").AddComponent<StaticSoundManager>();
        music.GetComponent<AudioSource>().clip = Clip("Solo");
        music.gameObject.SetActive(true);
        UnityHost.Frame();
        Assert.True(music.Audio.isPlaying && music.Audio.clip.name == "Solo");
        var next = Off("NextMusic").AddComponent<StaticSoundManager>();
        next.overrideLoop = true;
        next.musicLoop = new[] { Clip("N1") };
        next.gameObject.SetActive(true);
        UnityHost.Frame();
        // Instance stays the first manager, and the overriding manager's list is played through
        // that manager's source at once.
        Assert.True(StaticSoundManager.Instance == music && music.Audio.isPlaying && music.Audio.clip.name == "N1");
        NoExceptions();
    }

    /// <summary>
    /// Adds a T on a child of ui and returns the CanvasGroup found on the same object, which is
    /// what the fade assertions read.
    /// </summary>
    static CanvasGroup Group<T>(GameObject ui) where T : Component { return DrivingTests.Add<T>(typeof(T).Name, ui).GetComponent<CanvasGroup>(); }

    // Job 6: faders, pop-ups and sliding panels reach their targets; the time-scale fader slows time (at 30 frames a second) and resets it;
    // lit materials revert.
    [Fact]
    public void FadersAndPanelsReachTheirTargets()
    {
        var ui = Off("UI");
        CanvasGroup fader = Group<CanvasGroupFader>(ui), shower = Group<CanvasGroupShower>(ui), popup = Group<TimedPopup>(ui);
        fader.GetComponent<CanvasGroupFader>().fadeDuration = 0.5f;
        shower.GetComponent<CanvasGroupShower>().durationTime = 0.1f;
        popup.GetComponent<TimedPopup>().durationSeconds = 1f;
        popup.GetComponent<TimedPopup>().fadeTime = 0.2f;
        var panel = DrivingTests.Add<TranslatingPanel>("Panel", ui);
        panel.movingImmediatly = true;
        panel.speed = 60f;
        panel.delayBeforeHide = 0.2f;
        var slowMotion = ui.AddComponent<TimeScaleFader>();
        var neon = new Material(Shader.Find("Standard"));
        neon.SetColor("_EmissionColor", Color.black);
        ui.AddComponent<DynamicMaterials>().dynamicMaterials = new[] { new DynamicMaterials.DynamicMaterial { material = neon, emissionColor = new DynamicMaterials.DynamicColor { color = Color.red } } };
        ui.SetActive(true);
        Assert.True(fader.alpha == 0f && shower.alpha == 0f && neon.GetColor("_EmissionColor") == Color.red);
        UnityHost.Frames(20);
        // 20 frames are about 0.33 s of the 0.5 s fade, so the alpha is expected part way, inside
        // 0.2 to 0.9.
        Assert.InRange(fader.alpha, 0.2f, 0.9f);
        // The pop-up's 0.2 s fade-in, 12 frames, is over after 20 frames, so it must be fully
        // visible.
        Assert.Equal(1f, popup.alpha, 3);
        UnityHost.Frames(45);
        Assert.True(fader.alpha >= 1f && shower.alpha > 0.99f && panel.transform.localPosition == Vector3.zero && popup.gameObject.activeSelf);
        panel.Show(false);
        UnityHost.Frames(90);
        Assert.True(!popup.gameObject.activeSelf && popup.alpha < 0.001f);
        Assert.Equal(new Vector3(0f, 60f, 0f), panel.transform.localPosition);
        // Both components are disabled in one statement; the next assertion checks that disabling
        // them resets the group's alpha and puts the emission back to black.
        ui.GetComponent<DynamicMaterials>().enabled = shower.GetComponent<CanvasGroupShower>().enabled = false;
        Assert.True(shower.alpha == 0f && neon.GetColor("_EmissionColor") == Color.black);
        // The frame time becomes 1/30 s for the slow-motion check, and is set back to 1/60 s
        // afterwards so later steps run at the default rate.
        UnityHost.FrameTime = 1f / 30f;
        UnityHost.Frame();
        slowMotion.Fade(0.2f);
        // The loop stops as soon as the scale reaches exactly 0.2 and gives up after 600 frames,
        // so a fader that never arrives fails the assertion instead of hanging.
        for (int i = 0; i < 600 && Time.timeScale != 0.2f; i++) UnityHost.Frame();
        UnityHost.FrameTime = 1f / 60f;
        Assert.Equal(0.2f, Time.timeScale);
        slowMotion.Reset();
        Assert.Equal(1f, Time.timeScale);
        NoExceptions();
    }

    /// <summary>
    /// Builds a 1 × 1 sprite; the tests compare sprites by reference, never by content.
    /// </summary>
    static Sprite Picture() { return Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero); }

    // Job 6: a TV with a single picture goes on to fade it in.
    [Fact]
    public void TVWithOnePictureFadesItIn()
    {
        var tv = Off("TV").AddComponent<TVImageChanger>();
        tv.sprites = new[] { Picture() };
        tv.stage = TVImageChanger.TVStage.FADE_OUT;
        tv.gameObject.SetActive(true);
        UnityHost.Frame();
        Assert.Equal(TVImageChanger.TVStage.FADE_IN, tv.stage);
        NoExceptions();
    }

    // Job 6: a canvas billboard on a turned car faces its look target.
    [Fact]
    public void CanvasBillboardFacesItsTarget()
    {
        var car = new GameObject("Car");
        // The car is turned 90° and the eye sits straight along +z, so the label must face world
        // +z whatever the turn of its parent.
        car.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        var board = DrivingTests.Add<RectTransform>("Label", car).gameObject.AddComponent<CanvasBillboard>();
        board.lookTransform = new GameObject("Eye").transform;
        board.lookTransform.position = new Vector3(0f, 0f, 10f);
        UnityHost.Frame();
        Assert.InRange(Vector3.Angle(Vector3.forward, board.transform.forward), 0f, 0.1f);
    }

    // Job 6: the TV screens fade in a new picture (never the one shown), hold it and fade out; the help glow rises and falls, goes dark
    // when off and starts from dark again; a lit sign swaps its material when switched; a broken lamp flickers twice, rests and flickers on.
    [Fact]
    public void ScreensGlowSignsAndLampsChangeOverTime()
    {
        var street = Off("Street");
        var tv = street.AddComponent<TVImageChanger>();
        tv.sprites = new[] { Picture(), Picture() };
        var screen = DrivingTests.Add<UnityEngine.UI.Image>("Screen", street);
        var group = screen.gameObject.AddComponent<CanvasGroup>();
        group.alpha = 0f;
        tv.televisors = new[] { new TVImageChanger.TVHolder { image = screen, group = group } };
        tv.stage = TVImageChanger.TVStage.FADE_OUT;
        var glow = street.AddComponent<HelpMaterial>();
        Material help = glow.material = new Material(Shader.Find("Standard"));
        glow.duration = 1f;
        glow.maxColor = Color.white;
        var sign = street.AddComponent<DynamicMaterial>();
        sign.meshRenderer = street.AddComponent<MeshRenderer>();
        sign.activeMaterial = new Material(help);
        sign.defaultMaterial = new Material(help);
        var lamp = Off("Lamp", street);
        lamp.AddComponent<BrokenLamp>();
        GameObject[] bulbs = { Off("Bulb", lamp), Off("Bulb2", lamp) };
        street.SetActive(true);
        int flickers = 0;
        // Steps n frames, asserts after each frame that the two bulbs are in the same state, and
        // counts each change from off to on as one flicker.
        System.Action<int> run = n =>
        {
            for (int i = 0; i < n; i++)
            {
                bool was = bulbs[0].activeSelf;
                UnityHost.Frame();
                Assert.Equal(bulbs[0].activeSelf, bulbs[1].activeSelf);
                if (!was && bulbs[0].activeSelf) flickers++;
            }
        };
        run(45);
        // At 45 frames, 0.75 s into a 1 s glow, the red value is expected near 0.75, and the
        // screen must show sprites[1], not a repeat of the picture it started with.
        Assert.True(group.alpha == 1f && screen.sprite == tv.sprites[1] && flickers == 2);
        Assert.InRange(help.color.r, 0.7f, 0.8f);
        // After 105 frames, 1.75 s, the glow is falling and the red is expected near 2 − 1.75 =
        // 0.25, while the screen is half-way through fading.
        run(60);
        Assert.True(group.alpha > 0.4f && group.alpha < 0.6f && screen.sprite == tv.sprites[1]);
        Assert.InRange(help.color.r, 0.2f, 0.35f);
        // 30 frames on, the screen is half-way through fading again with the other picture,
        // sprites[0].
        run(30);
        Assert.True(group.alpha > 0.4f && group.alpha < 0.6f && screen.sprite == tv.sprites[0]);
        glow.enabled = false;
        Assert.Equal(Color.black, help.color);
        glow.enabled = true;
        // One frame after it is switched back on, the glow starts again from near black instead of
        // from where it was switched off.
        run(1);
        Assert.InRange(help.color.r, 0f, 0.05f);
        // Six more seconds must bring at least one more flicker after the first two, so the lamp
        // flickers again after its rest.
        run(360);
        Assert.True(flickers >= 3);

        // The sign starts with its active material, and each SwitchEnableState call swaps it with
        // the default one.
        Assert.Same(sign.activeMaterial, sign.meshRenderer.sharedMaterial);
        sign.SwitchEnableState();
        Assert.Same(sign.defaultMaterial, sign.meshRenderer.sharedMaterial);
        sign.SwitchEnableState();
        Assert.Same(sign.activeMaterial, sign.meshRenderer.sharedMaterial);
        NoExceptions();
    }
}
