/*
 * Describes a timed status effect on a character: per-round hp and sp changes, stat modifiers,
 * regeneration changes and an optional team switch. A stored effect acts as a template; clone and
 * getLeveledTempEffect copy it, and linkTo makes a copy scaled by the target's resistance and
 * bound to that character. Each execute call applies the per-round hp and sp changes to the bound
 * character, counts the round, removes the effect from it when the rounds reach duration, and
 * returns a TemporaryEffectReporter describing the outcome. getCommentedStats turns the values
 * into display rows.
 */
using System;

namespace PoRoBa
{
    public class TemporaryEffect
    {
        protected string name;
        protected string description;
        protected ushort duration;
        protected short hpRoundChange;
        protected short spRoundChange;
        protected bool changeTeam;
        protected short armorChange;
        protected short evasionPointsChange;
        protected short maxHPChange;
        protected short maxSPChange;
        protected short maxAPChange;
        protected short speedChange;
        protected short seeRangeChange;
        protected float hpRegChange;
        protected float spRegChange;
        /// <summary>
        /// Defaults to true, also in every copy, because no constructor or copy method passes it
        /// on.
        /// </summary>
        protected bool removable = true;
        /// <summary>
        /// The character the effect acts on; null until linkTo or the setter binds it, and while it
        /// stays null execute only reports.
        /// </summary>
        protected Charakter linkedTo;
        /// <summary>
        /// Rounds already executed; execute increments it and the RoundsDone setter keeps it within
        /// 0 to duration - 1.
        /// </summary>
        protected short roundsDone;

        /// <summary>
        /// Team recorded for a team-changing effect; linkTo fills it in, otherwise it stays 0.
        /// </summary>
        protected byte nuTeam;

        public string Name
        {
            get
            {
                return name;
            }
        }
        public string Description
        {
            get
            {
                return description;
            }
        }
        public ushort Duration
        {
            get
            {
                return duration;
            }
            set
            {
                duration = value;
            }
        }
        public short HpRoundChange
        {
            get
            {
                return hpRoundChange;
            }
        }
        public short SpRoundChange
        {
            get
            {
                return spRoundChange;
            }
        }
        public bool ChangeTeam
        {
            get
            {
                return changeTeam;
            }
        }
        public short ArmorChange
        {
            get
            {
                return armorChange;
            }
        }
        public short EvasionPointsChange
        {
            get
            {
                return evasionPointsChange;
            }
        }
        public short MaxHpChange
        {
            get
            {
                return maxHPChange;
            }
        }
        public short MaxSpChange
        {
            get
            {
                return maxSPChange;
            }
        }
        public short MaxApChange
        {
            get
            {
                return maxAPChange;
            }
        }
        public short SpeedChange
        {
            get
            {
                return speedChange;
            }
        }
        public short SeeRangeChange
        {
            get
            {
                return seeRangeChange;
            }
        }
        public float HpRegChange
        {
            get
            {
                return hpRegChange;
            }
        }
        public float SpRegChange
        {
            get
            {
                return spRegChange;
            }
        }
        public bool Removable
        {
            get
            {
                return removable;
            }
            set
            {
                removable = value;
            }
        }
        public byte AssimilationTeam
        {
            get
            {
                return nuTeam;
            }
            set
            {
                nuTeam = value;
            }
        }
        public short RoundsDone
        {
            get
            {
                return roundsDone;
            }
            set
            {
                // Out-of-range values reset the counter instead of clamping it: with duration 3,
                // setting 2 keeps 2, while 3 or -1 both give 0; with duration 0 every value gives
                // 0.
                if (value < 0 || value >= duration)
                    roundsDone = 0;
                else
                    roundsDone = value;
            }
        }
        public Charakter LinkedTo
        {
            get
            {
                return linkedTo;
            }
            set
            {
                linkedTo = value;
            }
        }

        public TemporaryEffect(string name, string description, ushort duration,
            short hpRoundChange, short spRoundChange, bool changesTeam, short armorChange, 
            short epChange, short maxHPChange, short maxSPChange, short maxAPChange, 
            short speedChange, short seeRangeChange, float hpRegChange, float spRegChange)
        {
            this.name = name;
            this.description = description;
            this.duration = duration;
            this.hpRoundChange = hpRoundChange;
            this.spRoundChange = spRoundChange;
            this.changeTeam = changesTeam;
            this.armorChange = armorChange;
            this.evasionPointsChange = epChange;
            this.maxHPChange = maxHPChange;
            this.maxSPChange = maxSPChange;
            this.maxAPChange = maxAPChange;
            this.speedChange = speedChange;
            this.seeRangeChange = seeRangeChange;
            this.hpRegChange = hpRegChange;
            this.spRegChange = spRegChange;
            // Only the values passed in are set here; linkedTo starts null and nuTeam at 0.
            this.roundsDone = 0;

        }

        /// <summary>
        /// just for cloning the temporary effects from the allTempEffects array to save resources
        /// </summary>
        /// <returns></returns>
        public TemporaryEffect clone()
        {
            // The copy carries the constructor values only, so it starts unlinked with roundsDone
            // 0, nuTeam 0 and removable true, whatever this instance holds.
            return new TemporaryEffect(name, description, duration, hpRoundChange, spRoundChange,
                                    changeTeam, armorChange, evasionPointsChange, maxHPChange, maxSPChange,
                                    maxAPChange, speedChange, seeRangeChange, hpRegChange, spRegChange);
        }


        /// <summary>
        /// get a new temp. effect that has more power
        /// </summary>
        /// <param name="level">the level of this temp.effect mustn't be total charakter-level!!!</param>
        /// <returns></returns>
        public TemporaryEffect getLeveledTempEffect(short level)
        {
            TemporaryEffect nuTempEffect = new TemporaryEffect(name, description, duration, hpRoundChange,
                                    spRoundChange, changeTeam, armorChange, evasionPointsChange, maxHPChange,
                                    maxSPChange, maxAPChange, speedChange, seeRangeChange, hpRegChange, spRegChange);

            // The factor grows exponentially with level: if GENERAL_LEVEL_GAIN were 1.1, level 2
            // gives 1.21, and an hpRoundChange of -10 becomes -12.1, truncated by the short cast
            // to -12; level 0 gives factor 1 and an unchanged copy.
            float factor = (float)Math.Pow(Constants.GENERAL_LEVEL_GAIN, level);

            // Only these seven values are scaled; duration, team change, speed, see range and the
            // regeneration values stay as copied.
            nuTempEffect.hpRoundChange = (short)(hpRoundChange * factor);
            nuTempEffect.spRoundChange = (short)(spRoundChange * factor);
            nuTempEffect.armorChange = (short)(armorChange * factor);
            nuTempEffect.evasionPointsChange = (short)(evasionPointsChange * factor);
            nuTempEffect.maxHPChange = (short)(maxHPChange * factor);
            nuTempEffect.maxSPChange = (short)(maxSPChange * factor);
            nuTempEffect.maxAPChange = (short)(maxAPChange * factor);

            return nuTempEffect;
        }

        public TemporaryEffectReporter execute(Map map)
        {
            TemporaryEffectReporter tmpRP = new TemporaryEffectReporter();
            tmpRP.executedTempEffect = this;
            // Without a linked character nothing is applied and roundsDone is not advanced, so the
            // reporter holds only the effect itself.
            if (linkedTo == null)
                return tmpRP;
            
            // Positive values heal and negative ones damage, while zero leaves the change at 0;
            // the damage calls get the positive magnitude and their result is negated, so a
            // positive result is reported as a loss.
            if (hpRoundChange > 0)
            {
                tmpRP.hpChange = linkedTo.takeHpHealing(hpRoundChange);
            }
            else if (hpRoundChange < 0)
            {
                tmpRP.hpChange = -linkedTo.takeDamage(-hpRoundChange);
            }
            if (spRoundChange > 0)
            {
                tmpRP.spChange = linkedTo.takeSpHealing(spRoundChange);
            }
            else if(spRoundChange < 0)
            {
                tmpRP.spChange = -linkedTo.takeSpDamage(-spRoundChange);
            }
            // Counted after the changes are applied: with duration 3 the first two calls report 2
            // and 1 rest rounds, and the third removes the effect and reports 0.
            roundsDone++;
            if (roundsDone >= duration)
            {
                // The flag is set before the removal call, so the returned report tells the caller
                // the effect is gone.
                tmpRP.removedAfterExecution = true;
                linkedTo.removeTemporaryEffect(this, map);
            }
            tmpRP.restRounds = duration - roundsDone;

            return tmpRP;
        }


        public TemporaryEffect linkTo(enmActionTypes type, byte modifierTeam, Charakter victim)
        {
            // Leaves this instance untouched and returns a new bound copy, so one template can be
            // linked to many characters, each with its own round counter.
            TemporaryEffect nuTemporaryEffect = null;

            Resistency res = victim.getResistency(type);
            // An immune victim still gets an effect with the same name, description and duration,
            // but every change is zero and changeTeam is false, so no team is recorded.
            if (res == Resistency.immune)
            {
                nuTemporaryEffect = new TemporaryEffect(name, description, duration, 0,
                    0, false, 0, 0, 0, 0, 0, 0, 0, 0f, 0f);
            }
            else
            {
                // The resistency value, cast to byte, indexes the factor table; every integer
                // change is multiplied and then truncated by the short cast, while the
                // regeneration floats are scaled without rounding.
                float factor = Constants.RESISTENCY_EFFECT_FACTORS[(byte)res];
                nuTemporaryEffect = new TemporaryEffect(name, description, duration,
                    (short)(hpRoundChange * factor), (short)(spRoundChange * factor), changeTeam,
                    (short)(armorChange * factor), (short)(evasionPointsChange * factor), (short)(maxHPChange * factor),
                    (short)(maxSPChange * factor), (short)(maxAPChange * factor), (short)(speedChange * factor),
                    (short)(seeRangeChange * factor), hpRegChange * factor, spRegChange * factor);
            }
            
            nuTemporaryEffect.linkedTo = victim;
            // nuTeam is set only for team-changing copies and stays 0 otherwise.
            if (nuTemporaryEffect.changeTeam)
                nuTemporaryEffect.nuTeam = modifierTeam;
            return nuTemporaryEffect;
        }

        public System.Collections.ArrayList getCommentedStats()
        {
            // Each row is a three-string array of label, signed amount and explanation; rows of
            // empty strings act as spacers, and only nonzero changes get a row, so an effect with
            // no changes yields just the five header rows.
            System.Collections.ArrayList temp = new System.Collections.ArrayList();

            temp.Add(makeStatStrings(name, "", "name of the temporary effect"));
            // Shows the rounds remaining: duration 5 with roundsDone 2 gives "+3".
            temp.Add(makeStatStrings("duration", duration - roundsDone, "active turns left"));
            temp.Add(makeStatStrings("", "", ""));
            temp.Add(makeStatStrings(description, "", "short description of this temporary effect"));
            temp.Add(makeStatStrings("", "", ""));

            if (changeTeam)
                temp.Add(makeStatStrings("ASSIMILATED", "", "this poor soul is remote-controlled!"));
            if (hpRoundChange != 0)
                temp.Add(makeStatStrings("hp", hpRoundChange, "adds/subs this much hp per round"));
            if (spRoundChange != 0)
                temp.Add(makeStatStrings("sp", spRoundChange, "adds/subs this much sp per round"));
            if (armorChange != 0)
                temp.Add(makeStatStrings("armor", armorChange, "adds/subs this much armor-points"));
            if (evasionPointsChange != 0)
                temp.Add(makeStatStrings("evasion", evasionPointsChange, "adds/subs this much evasion-points"));
            if (maxHPChange != 0)
                temp.Add(makeStatStrings("maxHP", maxHPChange, "alters the max HPs by this amount"));
            if (maxSPChange != 0)
                temp.Add(makeStatStrings("maxSP", maxSPChange, "alters the max SPs by this amount"));
            if (maxAPChange != 0)
                temp.Add(makeStatStrings("maxAP", maxAPChange, "alters the max APs by this amount"));
            if (speedChange != 0)
                temp.Add(makeStatStrings("round delay", speedChange, "changes the dely between turns by this amount"));
            if (seeRangeChange != 0)
                temp.Add(makeStatStrings("see range", seeRangeChange, "changes the see range by this amount"));
            if (hpRegChange != 0)
                temp.Add(makeStatStrings("hp reg.", "" + hpRegChange + " %", "changes hp regeneration by this amount"));
            if (spRegChange != 0)
                temp.Add(makeStatStrings("sp reg.", "" + spRegChange + " %", "changes sp regeneration by this amount"));

            return temp;
        }

        private string[] makeStatStrings(string statName, object amount, string description)
        {
            string amountString = amount.ToString();
            // A plus sign is prefixed to any non-empty text that doesn't start with "-": 5 becomes
            // "+5", -5 stays "-5", and empty amounts stay empty, so label-only rows show no sign.
            if (amountString != null && amountString != "" && !amountString.StartsWith("-"))
            {
                amountString = "+" + amountString;
            }

            return new string[] { statName, amountString, description };
        }

    }
}
