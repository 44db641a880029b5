/*
 * Plain data holder for tire mark and particle effect state; the last-index and last-time fields
 * both start at -1.
 */
namespace EVP
{
    public class TireFxData
    {
        public TireMarksRenderer lastRenderer;
        public float marksDelta;
        public TireParticleEmitter lastEmitter;
        public float slipTime;
        public int lastMarksIndex = -1;
        public float lastParticleTime = -1f;
    }
}
