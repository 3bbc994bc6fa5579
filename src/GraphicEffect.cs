namespace PoRoBa
{
    /// <summary>
    /// Image of an action's effect, together with flags that decide whether it is drawn on tiles
    /// without a target or on characters the action did not affect.
    /// </summary>
    public class GraphicEffect
    {
        private GAPIimage effect;
        private bool onNonTargets;
        private bool onNonAffected;

        public GraphicEffect(GAPIimage effectImages, bool showOnNonTargets, bool showOnNonAffected)
        {
            effect = effectImages;
            onNonTargets = showOnNonTargets;
            onNonAffected = showOnNonAffected;
        }

        public GAPIimage getEffect()
        {
            return effect;
        }

        /// <summary>
        /// returns if this effect should be shown if the targetted tile is not owned a charakter
        /// </summary>
        public bool showOnNonTargets() { return this.onNonTargets; }

        /// <summary>
        /// returns if this effect should be shown if a charakter is on the image, but unaffected by the action-amount
        /// </summary>
        public bool showOnNonAffected() { return this.onNonAffected; }
    }
}
