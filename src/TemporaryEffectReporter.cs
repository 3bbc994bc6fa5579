namespace PoRoBa
{
    /// <summary>
    /// Result of one TemporaryEffect.execute call, filled in field by field there.
    /// </summary>
    public class TemporaryEffectReporter
    {
        public TemporaryEffect executedTempEffect;
        public int hpChange;
        public int spChange;
        public int restRounds;
        public bool removedAfterExecution = false;
    }
}
