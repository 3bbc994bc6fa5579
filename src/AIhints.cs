/*
 * Holds tuning values for one NPC's AI as public fields and has no logic of its own. The
 * constructor sets fixed defaults, and lastContact starts as null.
 */
namespace PoRoBa
{
    public class AIhints
    {
        /// <summary>the last player-controlled charakter an NPC came across (for continuing hunting)</summary>
        public Charakter lastContact;

        public byte fleeBoarder;
        public short maxContactDistance;
        public float tileDefenseFactor, tileEvasionFactor;
        public float hpRegFactor, spRegFactor;
        public float comradeEffectFactor;
        public float enemyEffectFactor;

        public AIhints() {
            this.lastContact = null;
            this.fleeBoarder = 40;
            this.maxContactDistance = 18;
            this.tileDefenseFactor = 0.5f;
            this.tileEvasionFactor = 0.5f;
            this.hpRegFactor = 0.25f;
            this.spRegFactor = 0.1f;
            this.comradeEffectFactor = 1.1f;
            this.enemyEffectFactor = 1.0f;
        }
    }
}
