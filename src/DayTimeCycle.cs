/*
 * Drives a day–night cycle from the rotation of a Light on the same GameObject. Start caches the
 * light and skybox, works out the rotation speeds and gathers the emissive materials. Each Update
 * turns how far the sun points downward into a brightness factor from 0 to 1. That factor sets
 * light intensity, colours, fog, reflections, water colour, sky atmosphere, emission, and extra
 * materials and lights. The same factor decides day or night, which picks the rotation speed and
 * raises onDayStateChanged on each change.
 */
using UnityEngine;
using System.Collections.Generic;

public class DayTimeCycle : MonoBehaviour
{
    public Gradient nightDayColor;
    [Header("Sun intensity")]
    public float maxIntensity = 3f;
    public float minIntensity = 0f;
    public float minPoint = -0.2f;
    [Header("Ambient")]
    public float maxAmbient = 1f;
    public float minAmbient = 0f;
    public float minAmbientPoint = -0.2f;

    [Header("Reflection intensity")]
    public float dayReflectionIntensity = 1f;
    public float nightReflectionIntensity = 0f;
    public float fogScale = 1f;

    [Header("Fog")]
    public Gradient nightDayFogColor;
    public AnimationCurve fogDensityCurve;

    [Space]
    public Renderer waterRenderer;

    [Space]
    public float dayAtmosphereThickness = 0.4f;
    public float nightAtmosphereThickness = 0.87f;

    [Space]
    public float dayDuration = 60;
    public float nightDuration = 30;

    [Header("Readonly")]
    public Vector3 dayRotateSpeed;
    public Vector3 nightRotateSpeed;

    public string colorName = "_color";
    public Color dayColor = Color.blue;
    public Color nightColor = Color.black;

    public Color dayEmission = Color.black;
    public Color nightEmission = Color.white;
    [Space]
    public Material[] emissiveMaterials = new Material[0];
    [Space]
    public Transform emitMaterialsContainer;

    [Space]
    public DynamicMaterial[] dynamicMaterials = new DynamicMaterial[0];
    public DynamicLight[] dynamicLights = new DynamicLight[0];

    Skybox sky;
    Material skyMat;

    [System.Serializable]
    public class DynamicMaterial
    {
        public Material material;
        public Gradient gradient;
    }

    [System.Serializable]
    public class DynamicLight
    {
        public Light light;
        public float dayIntensity;
        public float nightIntensity;
    }

    /// <summary>
    /// A brightness factor at or below this value counts as night.
    /// </summary>
    [Range(0f, 1f)]
    [Space]
    public float nightTreshold = 0.2f;

    float skySpeed = 1f;

    public Light mainLight { get; internal set; }

    public enum DayState
    {
        DAY,
        NIGHT
    }

    public delegate void ChangeDayStateDelegate(DayState state);
    public event ChangeDayStateDelegate onDayStateChanged;

    public DayState currentState { get; internal set; }

    /// <summary>
    /// Emissive materials plus the shared materials of EmitRenderer children, rebuilt in Start.
    /// </summary>
    List<Material> emitMaterials = new List<Material>();

    void Start()
    {
        mainLight = GetComponent<Light>();

        skyMat = RenderSettings.skybox;

        // Degrees per second around X. With dayDuration 60 this is -3, so a half turn takes 60
        // seconds at normal speed.
        dayRotateSpeed = new Vector3(-180f / dayDuration, 0);
        nightRotateSpeed = new Vector3(-180f / nightDuration, 0);

        currentState = DayState.DAY;

        emitMaterials = new List<Material>();
        emitMaterials.AddRange(emissiveMaterials);

        // Needs emitMaterialsContainer to be set. By default GetComponentsInChildren skips
        // inactive children.
        foreach (var emitRenderer in emitMaterialsContainer.GetComponentsInChildren<EmitRenderer>())
        {
            emitMaterials.AddRange(emitRenderer.Renderer.sharedMaterials);
        }
    }

    void Update()
    {
        var diff = 1f - minPoint;
        // This is 1 when the light points straight down, 0 at the horizon and -1 straight up.
        var scaledValue = Vector3.Dot(mainLight.transform.forward, Vector3.down);
        // Example with minPoint -0.2: a dot of 0.4 gives (0.4 + 0.2) / 1.2 = 0.5, so maxIntensity
        // 3 yields 1.5.
        var colorScale = Mathf.Clamp01((scaledValue - minPoint) / diff);

        var intensity = (maxIntensity - minIntensity) * colorScale + minIntensity;
        mainLight.intensity = intensity;

        diff = 1f - minAmbientPoint;
        // Overwrites colorScale with the ambient-based factor, which every later step then uses
        // instead of the sun factor.
        colorScale = Mathf.Clamp01((scaledValue - minAmbientPoint) / diff);

        var ambient = (maxAmbient - minAmbient) * colorScale + minAmbient;
        RenderSettings.ambientIntensity = ambient;

        mainLight.color = nightDayColor.Evaluate(colorScale);
        RenderSettings.ambientLight = mainLight.color;
        RenderSettings.fogColor = nightDayFogColor.Evaluate(colorScale);
        RenderSettings.fogDensity = fogDensityCurve.Evaluate(colorScale) * fogScale;

        RenderSettings.reflectionIntensity = Mathf.Lerp(nightReflectionIntensity, dayReflectionIntensity, colorScale);

        if (waterRenderer)
        {
            // Writes to the shared material, so every renderer using it changes.
            waterRenderer.sharedMaterial.SetColor(colorName, Color.Lerp(nightColor, dayColor, colorScale));
        }

        // Reuses ambient for the thickness: a factor of 0 gives nightAtmosphereThickness and 1
        // gives dayAtmosphereThickness.
        ambient = (dayAtmosphereThickness - nightAtmosphereThickness) * colorScale + nightAtmosphereThickness;
        skyMat.SetFloat("_AtmosphereThickness", ambient);


        var currTimeSpeed = skySpeed;

        // Holding Q slows time to 0.2x and E speeds it to 5x. Holding both cancels out to 1x.
        if (Input.GetKey(KeyCode.Q))
        {
            currTimeSpeed *= 0.2f;
        }

        if (Input.GetKey(KeyCode.E))
        {
            currTimeSpeed *= 5f;
        }

        var prevState = currentState;

        currentState = colorScale > nightTreshold ? DayState.DAY : DayState.NIGHT;

        // Fires only on a change. Because Start sets DAY, a first frame below the threshold raises
        // NIGHT at once.
        if (prevState != currentState)
        {
            if (onDayStateChanged != null)
            {
                onDayStateChanged(currentState);
            }
        }
        switch (currentState)
        {
            case DayState.DAY:

                transform.Rotate(dayRotateSpeed * currTimeSpeed * Time.deltaTime);

                break;

            case DayState.NIGHT:

                transform.Rotate(nightRotateSpeed * currTimeSpeed * Time.deltaTime);

                break;
        }

        foreach (var mat in emitMaterials)
        {
            mat.SetColor("_EmissionColor", Color.Lerp(nightEmission, dayEmission, colorScale));
        }

        foreach (var dynamicMaterial in dynamicMaterials)
        {
            dynamicMaterial.material.color = dynamicMaterial.gradient.Evaluate(colorScale);
        }

        foreach (var dynLight in dynamicLights)
        {
            // Unassigned lights are skipped.
            if (dynLight.light)
            {
                dynLight.light.intensity = Mathf.Lerp(dynLight.nightIntensity, dynLight.dayIntensity, colorScale);
            }
        }
    }

    void OnDisable()
    {
        // Runs one last Update so the scene settles on the current sun angle. This also rotates
        // the sun by one more frame.
        Update();
    }
}
