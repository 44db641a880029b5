/*
 * Simulates engine, turbo, transmission, tire, impact, body-drag, wheel-bump and wind sounds for
 * the VehicleController on the same object. Update derives a simulated gear and engine rpm from
 * the averaged angular velocity of the driven wheels, then maps that and other controller readings
 * to pitch and volume on looping AudioSources. FixedUpdate tracks per-wheel suspension force for
 * bump sounds. One-shot effects (impacts, turbo dumps, scratches, bumps) spawn a temporary object
 * and destroy it when the clip ends. OnEnable must run before any update: it fetches the
 * controller, subscribes the impact handler and enables the sources, and previous-frame gear and
 * throttle are stored at the end of Update for change detection.
 */
namespace EVP
{
    using UnityEngine;
    using System;
    using System.Runtime.CompilerServices;

    public class VehicleAudioExt : MonoBehaviour
    {
        /// <summary>
        /// When assigned, one-shot sounds are cloned from this source's object and inherit its
        /// settings; Awake mutes it and SetAudioEnabled toggles it with the looping sources.
        /// </summary>
        [Tooltip("AudioSource to be used with the one-time audio effects (impacts, etc)")]
        public AudioSource audioClipTemplate;

        [Space(2f)]
        public Engine engine = new Engine();
        [Space(2f)]
        public VehicleAudio.EngineExtras engineExtras = new VehicleAudio.EngineExtras();
        [Space(2f)]
        public VehicleAudio.Wheels wheels = new VehicleAudio.Wheels();
        [Space(2f)]
        public VehicleAudio.Impacts impacts = new VehicleAudio.Impacts();
        [Space(2f)]
        public VehicleAudio.Drags drags = new VehicleAudio.Drags();
        [Space(2f)]
        public VehicleAudio.Wind wind = new VehicleAudio.Wind();


        /// <summary>
        /// NonSerialized, so these tuning values always take the code defaults and are not saved
        /// with the component; change rates are multiplied by Time.deltaTime as lerp factors, and
        /// cutout speeds are the speeds below which a looping source stops.
        /// </summary>
        [NonSerialized] public float skidRatioChangeRate = 40f;
        [NonSerialized] public float offroadSpeedChangeRate = 20f;
        [NonSerialized] public float offroadCutoutSpeed = 0.02f;
        [NonSerialized] public float dragCutoutSpeed = 0.01f;
        [NonSerialized] public float turboRatioChangeRate = 8f;
        /// <summary>
        /// Maximum change of the smoothed wheel rpm per second, so the simulated engine cannot jump
        /// when a wheel suddenly spins up or locks.
        /// </summary>
        [NonSerialized] public float wheelsRpmChangeRateLimit = 400f;

        protected VehicleController m_vehicle;
        /// <summary>
        /// m_engineRpm is the smoothed simulated rpm, m_engineThrottleRpm a separately smoothed
        /// boost from throttle input that only feeds the pitch ratio, and m_engineRpmDamp the
        /// current lerp rate, swapped on gear changes.
        /// </summary>
        protected float m_engineRpm;
        protected float m_engineThrottleRpm;
        protected float m_engineRpmDamp;
        protected float m_wheelsRpm;
        protected int m_gear;
        /// <summary>
        /// Written at the end of Update, so during the Do* methods these still hold the previous
        /// frame's gear and throttle.
        /// </summary>
        protected int m_lastGear;
        protected float m_skidRatio;
        protected float m_offroadSpeed;
        protected float m_lastScratchTime;
        protected float m_turboRatio;
        protected float m_lastTurboDumpTime;
        protected float m_lastThrottleInput;
        protected float m_lastThrottlePressedTime;
        /// <summary>
        /// Starts empty so the first FixedUpdate sees a length mismatch and builds one entry per
        /// wheel.
        /// </summary>
        protected WheelAudioData[] m_audioData = new WheelAudioData[0];

        /// <summary>
        /// All rpm accessors return the smoothed rpm without the throttle boost.
        /// </summary>
        public float EngineRpm => m_engineRpm;
        public int simulatedGear => m_gear;
        public float simulatedEngineRpm => m_engineRpm;

        void Awake()
        {
            // Mutes every assigned source so nothing plays at its authored volume before the first
            // update sets levels.
            if (engine.idleSource) engine.idleSource.volume = 0f;
            if (engine.highSource) engine.highSource.volume = 0f;
            if (engineExtras.turboAudioSource) engineExtras.turboAudioSource.volume = 0f;
            if (engineExtras.transmissionAudioSource) engineExtras.transmissionAudioSource.volume = 0f;
            if (wheels.skidAudioSource) wheels.skidAudioSource.volume = 0f;
            if (wheels.offroadAudioSource) wheels.offroadAudioSource.volume = 0f;
            if (drags.hardDragAudioSource) drags.hardDragAudioSource.volume = 0f;
            if (drags.softDragAudioSource) drags.softDragAudioSource.volume = 0f;
            if (wind.windAudioSource) wind.windAudioSource.volume = 0f;
            if (audioClipTemplate) audioClipTemplate.volume = 0f;
        }

        protected virtual void OnEnable()
        {
            m_vehicle = GetComponent<VehicleController>();
            // Sets the controller flags for contact processing and extended tire data, then
            // subscribes DoImpactAudio; OnDisable removes the subscription, so repeated enable
            // cycles do not add duplicate handlers.
            m_vehicle.processContacts = true;
            m_vehicle.onImpact += DoImpactAudio;
            m_vehicle.computeExtendedTireData = true;

            // The gear mapping places gear 2 directly above first gear's range and uses (gears -
            // 2) for the top gear, so a count below two is raised to two.
            if (engine.gears < 2)
                engine.gears = 2;

            // Gives the rpm lerp a rate before the first gear change; the smoothed wheel rpm
            // restarts from zero on each enable.
            m_engineRpmDamp = engine.gearUpRpmRate;
            m_wheelsRpm = 0f;

            VerifyAudioSources();

            SetAudioEnabled(true);
        }

        protected void OnDisable()
        {
            m_vehicle.onImpact -= DoImpactAudio;
            SetAudioEnabled(false);
            StopAudio(engine.idleSource);
        }

        protected void Update()
        {
            // Order matters: engine audio computes m_gear and m_wheelsRpm, which the extra-audio
            // step reads, and the last* fields are overwritten only after every step has compared
            // against them.
            DoEngineAudio();
            DoEngineExtraAudio();
            DoBodyDragAudio();
            DoWindAudio();
            DoTireAudio();

            m_lastGear = m_gear;
            m_lastThrottleInput = m_vehicle.throttleInput;
        }

        protected void FixedUpdate()
        {
            // Rebuilds the per-wheel bump history whenever the wheel count changes, which also
            // discards the stored downforce values.
            if (m_vehicle.wheelData.Length != m_audioData.Length)
                InitializeAudioData();

            DoWheelBumpAudio();
        }

        protected void InitializeAudioData()
        {
            m_audioData = new WheelAudioData[m_vehicle.wheelData.Length];

            for (int i = 0; i < m_audioData.Length; i++)
                m_audioData[i] = new WheelAudioData();
        }

        protected virtual void DoEngineAudio()
        {
            // Compute wheel RPM.
            float wheelsAngularVelocity = 0f;
            // Only driven wheels are averaged; with none, the idle source is stopped and the
            // method returns, leaving rpm and gear as they were.
            int numDriveWheels = 0;

            foreach (var wheelData in m_vehicle.wheelData)
            {
                if (wheelData.wheel.drive)
                {
                    numDriveWheels++;
                    wheelsAngularVelocity += wheelData.angularVelocity;
                }
            }

            if (numDriveWheels == 0)
            {
                if (engine.idleSource != null)
                    engine.idleSource.Stop();

                return;
            }

            wheelsAngularVelocity /= numDriveWheels;

            // Converts rad/s to rpm: 2π rad/s is one turn per second, 60 rpm. The target is
            // approached by at most wheelsRpmChangeRateLimit rpm per second, e.g. 400 * 0.02 s = 8
            // rpm in one frame.
            const float rad2Rpm = 60f / (2f * Mathf.PI);
            m_wheelsRpm = Mathf.MoveTowards(m_wheelsRpm, wheelsAngularVelocity * rad2Rpm, wheelsRpmChangeRateLimit * Time.deltaTime);

            // Compute engine RPM.
            float rawEngineRpm = m_wheelsRpm * engine.wheelsToEngineRatio;
            // Raw rpm is what the engine would turn in a single direct gear; the branches below
            // fold it into a gear number and an rpm within that gear's band.
            float engineRpm;

            // Below 1 wheel rpm in either direction the car counts as stopped (gear 0) and the
            // engine sits near minimum rpm.
            if (Mathf.Abs(m_wheelsRpm) < 1f)
            {
                // Idle state.
                m_gear = 0;
                engineRpm = engine.engineMinRpm + Mathf.Abs(rawEngineRpm);
            }
            else if (rawEngineRpm >= 0f) 
            {
                // Forward gear.
                float gearUpRpmRange = engine.gearUpRpm - engine.engineMinRpm;

                // First gear covers raw rpm from 0 to gearUpRpm - engineMinRpm, shifted up by
                // engineMinRpm. With defaults the range is 4400; wheel rpm 200 gives raw 3200,
                // gear 1 and 3800 rpm.
                if (rawEngineRpm < gearUpRpmRange)
                {
                    m_gear = 1;
                    engineRpm = rawEngineRpm + engine.engineMinRpm;
                }
                else
                {
                    // Each higher gear spans gearUpRpm - gearDownRpm of raw rpm and restarts at
                    // gearDownRpm, so gearUpRpm must exceed gearDownRpm because their difference
                    // is a divisor. Defaults: raw 4800 gives gear 2 + (int)(400 / 2500) = 2 and
                    // Repeat(400, 2500) + 2500 = 2900 rpm.
                    float gearUpDownRange = engine.gearUpRpm - engine.gearDownRpm;
                    m_gear = 2 + (int)((rawEngineRpm - gearUpRpmRange) / gearUpDownRange);

                    // Past the last gear, rpm keeps rising instead of wrapping: raw 20000 computes
                    // gear 8, which is capped at 5, and 20000 - 4400 - 3 * 2500 + 2500 = 10600,
                    // which the clamp below cuts to engineMaxRpm 6000.
                    if (m_gear > engine.gears)
                    {
                        m_gear = engine.gears;
                        engineRpm = rawEngineRpm - gearUpRpmRange - (engine.gears - 2) * gearUpDownRange + engine.gearDownRpm;
                    }
                    else
                        engineRpm = Mathf.Repeat(rawEngineRpm - gearUpRpmRange, gearUpDownRange) + engine.gearDownRpm;
                }
            }
            else
            {
                // Reverse gear.
                m_gear = -1;
                // Reverse is a single gear that adds the raw magnitude to minimum rpm, with no
                // shifting.
                engineRpm = Mathf.Abs(rawEngineRpm) + engine.engineMinRpm;
            }

            // The lower bound of 10 applies even below engineMinRpm; the upper bound caps the
            // top-gear overrun.
            engineRpm = Mathf.Clamp(engineRpm, 10f, engine.engineMaxRpm);

            // The lerp rate changes only on a gear change and then persists: gearUpRpmRate after
            // any rise in gear number (including idle or reverse to first), gearDownRpmRate after
            // any drop.
            if (m_gear != m_lastGear)
                m_engineRpmDamp = m_gear > m_lastGear ? engine.gearUpRpmRate : engine.gearDownRpmRate;

            // Both lerps share the current rate; the throttle boost is added only to the ratio
            // below, and InverseLerp clamps that ratio to 0..1.
            m_engineRpm = Mathf.Lerp(m_engineRpm, engineRpm, m_engineRpmDamp * Time.deltaTime);
            m_engineThrottleRpm = Mathf.Lerp(m_engineThrottleRpm, m_vehicle.throttleInput * engine.throttleRpmBoost, m_engineRpmDamp * Time.deltaTime);

            float engineRpmRatio = Mathf.InverseLerp(engine.engineMinRpm, engine.engineMaxRpm, m_engineRpm + m_engineThrottleRpm);

            // Process idle audio.
            if (engine.idleSource != null)
            {
                // The idle and high sources share one ratio; with the defaults the idle loop fades
                // out and the high loop fades in as rpm rises, while their volumes ease through
                // ProcessVolume rather than being set directly.
                ProcessContinuousAudioPitch(engine.idleSource, engineRpmRatio, engine.idleStartPitch, engine.idleEndPitch);

                float idleVolume = Mathf.Lerp(engine.idleStartVolume, engine.idleEndVolume, engineRpmRatio);
                ProcessVolume(engine.idleSource, idleVolume, engine.volumeChangeRateUp, engine.volumeChangeRateDown);
            }

            // Process high rpm audio.
            if (engine.highSource != null)
            {
                ProcessContinuousAudioPitch(engine.highSource, engineRpmRatio, engine.highStartPitch, engine.highEndPitch);

                // High-rpm volume also gets a boost proportional to throttle magnitude, so
                // negative throttle raises it as well.
                float highVolume = Mathf.Lerp(engine.highStartVolume, engine.highEndVolume, engineRpmRatio)
                    + Mathf.Abs(m_vehicle.throttleInput) * engine.throttleVolumeBoost;

                ProcessVolume(engine.highSource, highVolume, engine.volumeChangeRateUp, engine.volumeChangeRateDown);
            }
        }
        protected virtual void DoEngineExtraAudio()
        {
            // Process turbo audio.
            float turboRatio = Mathf.InverseLerp(engineExtras.turboMinRpm, engineExtras.turboMaxRpm, m_engineRpm);

            // The turbo ratio runs from turboMinRpm to turboMaxRpm of smoothed engine rpm; when
            // throttle is required it is scaled by forward throttle only, so negative throttle
            // gives zero.
            if (engineExtras.turboRequiresThrottle)
                turboRatio *= Mathf.Clamp01(m_vehicle.throttleInput);

            m_turboRatio = Mathf.Lerp(m_turboRatio, turboRatio, turboRatioChangeRate * Time.deltaTime);

            ProcessContinuousAudio(engineExtras.turboAudioSource, m_turboRatio,
                engineExtras.turboMinPitch, engineExtras.turboMaxPitch, 0f, engineExtras.turboMaxVolume);

            // Process turbo dump audio.
            if (engineExtras.turboDumpClip != null && Time.time - m_lastTurboDumpTime > engineExtras.turboDumpMinInterval
                && m_engineRpm > engineExtras.turboDumpMinRpm)
            {
                // Reached only with a dump clip, the minimum interval since the last dump and
                // enough rpm; an upshift counts only between forward gears, so leaving idle or
                // reverse does not trigger it.
                bool upShift = m_gear != m_lastGear && m_lastGear > 0 && m_gear > 0 && m_gear > m_lastGear;
                // Lift means throttle is below 0.5 and falling faster than 20 units per second:
                // dropping from 1 to 0.6 in a 1/60 s frame is -24 per second and counts.
                bool lift = m_vehicle.throttleInput < 0.5f && (m_vehicle.throttleInput - m_lastThrottleInput) / Time.deltaTime < -20f;

                // Computed before the timestamp update, so it measures time since throttle was
                // last seen below 0.2 while this block ran; a lift that has just dropped below 0.2
                // still compares against the earlier timestamp.
                float throttleTime = Time.time - m_lastThrottlePressedTime;
                if (m_vehicle.throttleInput < 0.2f)
                    m_lastThrottlePressedTime = Time.time;

                if (upShift || lift)
                {
                    if (throttleTime > engineExtras.turboDumpMinThrottleTime)
                    {
                        // The dump plays at the turbo source when one is assigned, otherwise at
                        // the vehicle's origin.
                        Vector3 turboDumpPosition = engineExtras.turboAudioSource != null ? engineExtras.turboAudioSource.transform.position : m_vehicle.cachedTransform.position;
                        
                        PlayOneTime(engineExtras.turboDumpClip, turboDumpPosition, engineExtras.turboDumpVolume);
                        m_lastTurboDumpTime = Time.time;
                    }
                }
            }

            // Process transmission audio.
            float tmRatio = Mathf.Abs(m_wheelsRpm * engine.wheelsToEngineRatio) / (engine.engineMaxRpm * engine.gears * engineExtras.transmissionMaxRatio);

            // The ratio is raw engine rpm over engineMaxRpm * gears * transmissionMaxRatio; it is
            // not clamped here, but Mathf.Lerp inside ProcessContinuousAudio clamps it to 0..1.
            ProcessContinuousAudio(engineExtras.transmissionAudioSource, tmRatio,
                engineExtras.transmissionMinPitch, engineExtras.transmissionMaxPitch,
                engineExtras.transmissionMinVolume, engineExtras.transmissionMaxVolume);
        }
        protected void DoTireAudio()
        {
            float skidRatio = 0f;
            float offroadSpeed = 0f;
            int offroadWheels = 0;

            foreach (var wheelData in m_vehicle.wheelData)
            {
                // Wheels on hard or unknown ground add to the skid value; others add offroad noise
                // only while grounded. Skid values are summed, not averaged, so two fully sliding
                // wheels give 2, which still maps to full skid pitch and volume because the later
                // Lerp clamps.
                if (wheelData.groundMaterial == null || wheelData.groundMaterial.surfaceType == GroundMaterial.SurfaceType.Hard)
                    skidRatio += Mathf.InverseLerp(wheels.skidMinSlip, wheels.skidMaxSlip, wheelData.combinedTireSlip);
                else if (wheelData.grounded)
                {
                    // Offroad speed is the wheel's speed plus the magnitude of the y component of
                    // its tire slip.
                    offroadSpeed += wheelData.velocity.magnitude + Mathf.Abs(wheelData.tireSlip.y);
                    offroadWheels++;
                }
            }
            // Frame-rate-dependent smoothing: 40 * 1/60 s ≈ 0.67 of the gap per frame, and at 40
            // fps or lower the factor reaches 1 and the value jumps straight to the target.
            m_skidRatio = Mathf.Lerp(m_skidRatio, skidRatio, skidRatioChangeRate * Time.deltaTime);

            ProcessContinuousAudio(wheels.skidAudioSource, m_skidRatio,
                wheels.skidMinPitch, wheels.skidMaxPitch,
                0f, wheels.skidMaxVolume);

            // Averages over offroad wheels; skipping the division when there are none avoids
            // dividing by zero.
            if (offroadWheels > 1)
                offroadSpeed /= offroadWheels;

            m_offroadSpeed = Mathf.Lerp(m_offroadSpeed, offroadSpeed, offroadSpeedChangeRate * Time.deltaTime);

            // Offroad pitch starts from 0 at the cutout speed, and volume fades in up to
            // offroadMinSpeed.
            ProcessSpeedBasedAudio(wheels.offroadAudioSource, m_offroadSpeed, offroadCutoutSpeed,
                wheels.offroadMinSpeed, wheels.offroadMaxSpeed,
                0f, wheels.offroadMinPitch, wheels.offroadMaxPitch,
                wheels.offroadMinVolume, wheels.offroadMaxVolume);
        }
        /// <summary>
        /// Runs from the controller's onImpact event. With no soft clip every impact uses the hard
        /// clip; otherwise isHardImpact picks one, and a missing hard clip leaves hard impacts
        /// silent.
        /// </summary>
        protected void DoImpactAudio()
        {
            if (impacts.hardImpactAudioClip != null || impacts.softImpactAudioClip != null)
            {
                float impactMagnitude = m_vehicle.localImpactVelocity.magnitude;

                if (impactMagnitude > impacts.minSpeed)
                {
                    float impactRatio = Mathf.InverseLerp(impacts.minSpeed, impacts.maxSpeed, impactMagnitude);

                    AudioClip clip = null;

                    if (!impacts.softImpactAudioClip)
                        clip = impacts.hardImpactAudioClip;
                    else
                        clip = m_vehicle.isHardImpact ? impacts.hardImpactAudioClip : impacts.softImpactAudioClip;

                    if (clip)
                    {
                        // Volume and pitch scale with impact speed between minSpeed and maxSpeed
                        // plus a random offset; results below 0.01 are dropped by PlayOneTime.
                        PlayOneTime(clip,
                            m_vehicle.cachedTransform.TransformPoint(m_vehicle.localImpactPosition),
                            Mathf.Lerp(impacts.minVolume, impacts.maxVolume, impactRatio) + UnityEngine.Random.Range(-impacts.randomVolume, impacts.randomVolume),
                            Mathf.Lerp(impacts.minPitch, impacts.maxPitch, impactRatio) + UnityEngine.Random.Range(-impacts.randomPitch, impacts.randomPitch));
                    }
                }
            }
        }
        protected void DoBodyDragAudio()
        {
            float vehicleSpeed = m_vehicle.localDragVelocity.magnitude;

            // Only one drag source receives the speed; the other gets 0, below dragCutoutSpeed, so
            // it stops.
            float hardSpeed = m_vehicle.isHardDrag ? vehicleSpeed : 0f;
            float softSpeed = m_vehicle.isHardDrag ? 0f : vehicleSpeed;

            ProcessSpeedBasedAudio(drags.hardDragAudioSource, hardSpeed, dragCutoutSpeed,
                drags.minSpeed, drags.maxSpeed,
                0f, drags.minPitch, drags.maxPitch, drags.minVolume, drags.maxVolume);

            ProcessSpeedBasedAudio(drags.softDragAudioSource, softSpeed, dragCutoutSpeed,
                drags.minSpeed, drags.maxSpeed,
                0f, drags.minPitch, drags.maxPitch, drags.minVolume, drags.maxVolume);

            // Scratches are random: in each frame of a fast enough hard drag the check passes with
            // probability scratchRandomThreshold, and then at most once per scratchMinInterval.
            if (drags.scratchAudioClip != null && vehicleSpeed > drags.scratchMinSpeed && m_vehicle.isHardDrag
                && UnityEngine.Random.value < drags.scratchRandomThreshold && Time.time - m_lastScratchTime > drags.scratchMinInterval)
            {
                PlayOneTime(drags.scratchAudioClip, m_vehicle.cachedTransform.TransformPoint(m_vehicle.localDragPosition),
                    UnityEngine.Random.Range(drags.scratchMinVolume, drags.scratchMaxVolume),
                    UnityEngine.Random.Range(drags.scratchMinPitch, drags.scratchMaxPitch));

                m_lastScratchTime = Time.time;
            }
        }
        /// <summary>
        /// Runs in FixedUpdate right after m_audioData has been sized to the wheel array, so the
        /// indexes match.
        /// </summary>
        protected void DoWheelBumpAudio()
        {
            if (wheels.bumpAudioClip == null)
                return;

            for (int i = 0, count = m_vehicle.wheelData.Length; i < count; i++)
            {
                WheelData   wheelData  = m_vehicle.wheelData[i];
                WheelAudioData audioData = m_audioData[i];
                // The delta is the rise in wheel downforce since the previous physics step;
                // lastDownforce is updated every step, so a steady load yields no bump.
                float downforceDelta = wheelData.downforce - audioData.lastDownforce;

                audioData.lastDownforce = wheelData.downforce;

                // A per-wheel gap of 0.03 s keeps one compression spread over consecutive steps
                // from replaying the clip at every step.
                if (downforceDelta > wheels.bumpMinForceDelta && Time.fixedTime - audioData.lastWheelBumpTime > 0.03f)
                {
                    ProcessWheelBumpAudio(downforceDelta, wheelData.transform.position);
                    audioData.lastWheelBumpTime = Time.fixedTime;
                }
            }
        }
        protected void DoWindAudio()
        {
            // Wind uses the rigidbody's full speed in any direction, mapped between wind.minSpeed
            // and wind.maxSpeed.
            float speedRatio = Mathf.InverseLerp(wind.minSpeed, wind.maxSpeed, m_vehicle.cachedRigidbody.velocity.magnitude);
            ProcessContinuousAudio(wind.windAudioSource, speedRatio, wind.minPitch, wind.maxPitch, 0f, wind.maxVolume);
        }

        protected void StopAudio(AudioSource audio)
        {
            if (audio != null)
                audio.Stop();
        }
        /// <summary>
        /// Sets pitch and volume straight from the ratio (Mathf.Lerp clamps it to 0..1), starts the
        /// source if it is stopped and forces looping; null sources are skipped.
        /// </summary>
        protected void ProcessContinuousAudio(AudioSource audio, float ratio, float minPitch, float maxPitch, float minVolume, float maxVolume)
        {
            if (audio == null)
                return;

            audio.pitch = Mathf.Lerp(minPitch, maxPitch, ratio);
            audio.volume = Mathf.Lerp(minVolume, maxVolume, ratio);

            if (!audio.isPlaying)
                audio.Play();

            audio.loop = true;
        }
        /// <summary>
        /// Pitch-only variant for the engine loops, whose volume eases separately; disabled sources
        /// are skipped, so playback is not started on them.
        /// </summary>
        protected void ProcessContinuousAudioPitch(AudioSource audio, float ratio, float minPitch, float maxPitch)
        {
            if (audio == null || !audio.enabled)
                return;

            audio.pitch = Mathf.Lerp(minPitch, maxPitch, ratio);

            if (!audio.isPlaying)
                audio.Play();

            audio.loop = true;
        }
        /// <summary>
        /// Eases toward the target with separate rates for rising and falling volume; with the
        /// defaults it rises 3 times faster (48 vs 16). Callers check the source for null first.
        /// </summary>
        protected void ProcessVolume(AudioSource audio, float volume, float changeRateUp, float changeRateDown)
        {
            float changeRate = volume > audio.volume ? changeRateUp : changeRateDown;

            audio.volume = Mathf.Lerp(audio.volume, volume, Time.deltaTime * changeRate);
        }
        /// <summary>
        /// Three bands: below cutoutSpeed the source stops; from cutoutSpeed to minSpeed volume
        /// fades up from 0 and pitch from cutoutPitch; from minSpeed to maxSpeed both map linearly
        /// and hold their max values beyond. Halfway between cutout and minSpeed gives half of
        /// minVolume.
        /// </summary>
        protected void ProcessSpeedBasedAudio(AudioSource audio, float speed, float cutoutSpeed,
            float minSpeed, float maxSpeed, float cutoutPitch, float minPitch, float maxPitch, float minVolume, float maxVolume)
        {
            if (audio == null)
                return;

            if (speed < cutoutSpeed)
            {
                if (audio.isPlaying)
                    audio.Stop();
            }
            else
            {
                if (speed < minSpeed)
                {
                    float ratio = Mathf.InverseLerp(cutoutSpeed, minSpeed, speed);

                    audio.pitch = Mathf.Lerp(cutoutPitch, minPitch, ratio);
                    audio.volume = Mathf.Lerp(0f, minVolume, ratio);
                }
                else
                {
                    float ratio = Mathf.InverseLerp(minSpeed, maxSpeed, speed);

                    audio.pitch = Mathf.Lerp(minPitch, maxPitch, ratio);
                    audio.volume = Mathf.Lerp(minVolume, maxVolume, ratio);
                }

                if (!audio.isPlaying)
                    audio.Play();

                audio.loop = true;
            }
        }
        protected void ProcessWheelBumpAudio(float suspensionForceDelta, Vector3 position)
        {
            // Bump loudness scales with how far the downforce jump exceeds bumpMinForceDelta,
            // reaching bumpMaxVolume at bumpMaxForceDelta; pitch stays at 1.
            float ratio = Mathf.InverseLerp(wheels.bumpMinForceDelta, wheels.bumpMaxForceDelta, suspensionForceDelta);

            PlayOneTime(wheels.bumpAudioClip, position, Mathf.Lerp(wheels.bumpMinVolume, wheels.bumpMaxVolume, ratio));
        }

        protected void PlayOneTime(AudioClip clip, Vector3 position, float volume)
        {
            PlayOneTime(clip, position, volume, 1f);
        }
        protected void PlayOneTime(AudioClip clip, Vector3 position, float volume, float pitch)
        {
            // Sounds with pitch or volume below 0.01 are not played, which also keeps the lifetime
            // division below away from near-zero pitch.
            if (clip == null || pitch < 0.01f || volume < 0.01f)
                return;

            GameObject oneShotObject;
            AudioSource audioSource;

            // With a template, the clone keeps its AudioSource settings and sits under the
            // template's parent at the given position; otherwise a bare object is parented to the
            // vehicle and given a fully 3D source.
            if (audioClipTemplate != null)
            {
                oneShotObject = Instantiate(audioClipTemplate.gameObject, position, Quaternion.identity);
                audioSource = oneShotObject.GetComponent<AudioSource>();

                oneShotObject.transform.parent = audioClipTemplate.transform.parent;
            }
            else
            {
                oneShotObject = new GameObject("One shot audio");
                oneShotObject.transform.parent = m_vehicle.cachedTransform;
                oneShotObject.transform.position = position;

                audioSource = null;
            }

            if (audioSource == null)
            {
                audioSource = oneShotObject.AddComponent<AudioSource>();
                audioSource.spatialBlend = 1f;
            }

            audioSource.clip = clip;
            audioSource.volume = volume;
            audioSource.pitch = pitch;
            // Doppler is switched off on every one-shot source.
            audioSource.dopplerLevel = 0f;

            audioSource.Play();
            // Lifetime is clip length divided by pitch, because a higher pitch plays faster: a 1.5
            // s clip at pitch 0.5 lasts 3 s.
            Destroy(oneShotObject, clip.length / pitch);
        }

        protected void VerifyAudioSources()
        {
        }
        /// <summary>
        /// Toggles every assigned looping source and the template; OnEnable turns them on and
        /// OnDisable turns them off.
        /// </summary>
        protected void SetAudioEnabled(bool value)
        {
            if (engine.idleSource)
                engine.idleSource.enabled = value;

            if (engine.highSource)
                engine.highSource.enabled = value;

            if (engineExtras.turboAudioSource)
                engineExtras.turboAudioSource.enabled = value;

            if (engineExtras.transmissionAudioSource)
                engineExtras.transmissionAudioSource.enabled = value;

            if (wheels.skidAudioSource)
                wheels.skidAudioSource.enabled = value;

            if (wheels.offroadAudioSource)
                wheels.offroadAudioSource.enabled = value;

            if (drags.hardDragAudioSource)
                drags.hardDragAudioSource.enabled = value;

            if (drags.softDragAudioSource)
                drags.softDragAudioSource.enabled = value;

            if (wind.windAudioSource)
                wind.windAudioSource.enabled = value;

            if (audioClipTemplate)
                audioClipTemplate.enabled = value;
        }
        protected void VerifyAudioSource(ref AudioSource audioSource)
        {
            if (audioSource != null && !audioSource.transform.IsChildOf(m_vehicle.transform))
            {
                Debug.LogWarning(m_vehicle.name + ": VehicleAudio: The audio source [" + audioSource.name + "] is not child of this vehicle. Disabled.", m_vehicle);
                audioSource = null;
            }
        }

        /// <summary>
        /// Settings for the two engine loops and the simulated gearbox. Start values apply at rpm
        /// ratio 0 and end values at ratio 1.
        /// </summary>
        [Serializable]
        public class Engine
        {
            [Header("Idle rpm")]
            public AudioSource idleSource;
            [Space]
            public float idleStartPitch = 0.7f;
            [Range(0f, 1f)]
            public float idleStartVolume = 0.6f;
            [Space]
            public float idleEndPitch = 1.4f;
            [Range(0f, 1f)]
            public float idleEndVolume = 0f;

            [Header("High rpm")]
            public AudioSource highSource;
            [Space]
            public float highStartPitch = 0.7f;
            [Range(0f, 1f)]
            public float highStartVolume = 0f;
            [Space]
            public float highEndPitch = 1.4f;
            [Range(0f, 1f)]
            public float highEndVolume = 0.6f;

            [Header("Engine config")]
            public float engineMinRpm = 600f;
            public float engineMaxRpm = 6000f;
            public float throttleRpmBoost = 500f;
            public float throttleVolumeBoost = 0.4f;
            [Space(5f)]
            public float wheelsToEngineRatio = 16f;
            public int gears = 5;
            public float gearDownRpm = 2500f;
            public float gearUpRpm = 5000f;
            [Space(5f)]
            public float gearUpRpmRate = 5f;
            public float gearDownRpmRate = 6f;
            public float volumeChangeRateUp = 48f;
            public float volumeChangeRateDown = 16f;
        }
    }
}
