/*
 * Models a wearable hero item: a fixed name, description, type and image, plus a list of virtues,
 * each pairing an ItemEffect with a signed amount. applyToHero walks the virtues in order and adds
 * each amount onto the hero's stats, or onto the hero's actions at indices 0 and 1, with
 * changeAttack handling the damage cases. getFullDescription turns the same list into display
 * text. HeroItemVirtue.enhance raises one virtue's amount while it still has enhancement steps
 * left.
 */
using System;
using System.Text;

namespace PoRoBa
{
    /// <summary>
    /// an item a hero can wear
    /// </summary>
    public class HeroItem
    {
        protected string name;
        protected string description;
        protected HeroItemType type;

        protected GAPIimage image;

        /// <summary>
        /// applyToHero and getFullDescription read its Length with no null check, so it must be a
        /// non-null array; an empty array makes applying do nothing.
        /// </summary>
        protected HeroItemVirtue[] virtues;

        public string Name { get { return this.name; } }

        public string Description { get { return this.description; } }

        public HeroItemType Type { get { return this.type; } }

        public HeroItemVirtue[] Virtues { get { return this.virtues; } }

        public GAPIimage Image { get { return this.image; } }

        public HeroItem(string name, string description, HeroItemType type, GAPIimage image, HeroItemVirtue[] attachedVirtues)
        {
            this.name = name;
            this.description = description;
            this.type = type;
            this.image = image;
            this.virtues = attachedVirtues;
        }

        /// <summary>
        /// apply this item's virtues to hero
        /// 
        /// PRE: valid hero
        /// POST: hero will have got virtues applied
        /// </summary>
        /// <param name="changeMe">hero to which virtues will be applied</param>
        public void applyToHero(Hero changeMe)
        {
            // Each case sets the hero's Original base value from the current value plus the
            // amount, e.g. MaxHP 20 with amount -4 sets OriginalMaxHP to 16.
            for (int i = 0; i < virtues.Length; i++)
            {
                switch (virtues[i].itemEffect)
                {
                    case ItemEffect.maxHPChange: changeMe.OriginalMaxHP = changeMe.MaxHP + virtues[i].amount; break;
                    // Byte-typed stats and resistencies are added in int arithmetic and cast back,
                    // so the sum has to stay within 0..255 to keep its meaning.
                    case ItemEffect.armorChange: changeMe.OriginalBasicArmor = (byte)(changeMe.BasicArmor + virtues[i].amount); break;
                    case ItemEffect.evasionChange: changeMe.OriginalEvasionPoints = (byte)(changeMe.EvasionPoints + virtues[i].amount); break;
                    case ItemEffect.maxSPChange: changeMe.OriginalMaxSP = changeMe.MaxSP + virtues[i].amount; break;
                    case ItemEffect.maxAPChange: changeMe.OriginalMaxAP = changeMe.MaxAP + virtues[i].amount; break;
                    // TurnDelay is a delay, so a negative amount lowers it; enhance keeps
                    // speedChange moving in that direction.
                    case ItemEffect.speedChange: changeMe.OriginalTurnDelay = changeMe.TurnDelay + virtues[i].amount; break;
                    case ItemEffect.seeRange: changeMe.OriginalSeeRange = (byte)(changeMe.SeeRange + virtues[i].amount); break;
                    // Regeneration amounts are in hundredths: amount 15 adds 0.15 to the rate.
                    case ItemEffect.hpRegChange: changeMe.OriginalHpRegRate = changeMe.HpRegRate + (float)virtues[i].amount / 100F; break;
                    case ItemEffect.spRegChange: changeMe.OriginalSpRegRate = changeMe.SpRegRate + (float)virtues[i].amount / 100F; break;
                    // The resistency for this damage type is read, shifted by amount and written
                    // back through setResistency.
                    case ItemEffect.bluntDefChange: changeMe.setResistency(enmActionTypes.blunt, (byte)((int)changeMe.getResistency(enmActionTypes.blunt) + virtues[i].amount)); break;
                    case ItemEffect.sharpDefChange: changeMe.setResistency(enmActionTypes.sharp, (byte)((int)changeMe.getResistency(enmActionTypes.sharp) + virtues[i].amount)); break;
                    case ItemEffect.elementalDefChange: changeMe.setResistency(enmActionTypes.elemental, (byte)((int)changeMe.getResistency(enmActionTypes.elemental) + virtues[i].amount)); break;
                    case ItemEffect.magicDefChange: changeMe.setResistency(enmActionTypes.magic, (byte)((int)changeMe.getResistency(enmActionTypes.magic) + virtues[i].amount)); break;
                    // Range, attack points, duration, critical-hit and healing changes touch only
                    // the hero's actions 0 and 1.
                    case ItemEffect.range:
                        changeMe.getAction(0).setRange((byte)((int)changeMe.getAction(0).getRange() + virtues[i].amount));
                        changeMe.getAction(1).setRange((byte)((int)changeMe.getAction(1).getRange() + virtues[i].amount));
                        break;
                    case ItemEffect.attackPoints:
                        changeMe.getAction(0).setAttackPoints((ushort)((int)changeMe.getAction(0).getAttackPoints() + virtues[i].amount));
                        changeMe.getAction(1).setAttackPoints((ushort)((int)changeMe.getAction(1).getAttackPoints() + virtues[i].amount));
                        break;
                    case ItemEffect.duration:
                        // Duration changes only on actions that carry a temporary effect, and
                        // critical-hit chance only on actions with an attack; other actions are
                        // left as they are.
                        if (changeMe.getAction(0).hasTemporaryEffect())
                        {
                            changeMe.getAction(0).getTempEffect().Duration = (byte)((int)changeMe.getAction(0).getTempEffect().Duration + virtues[i].amount);
                        }
                        if (changeMe.getAction(1).hasTemporaryEffect())
                        {
                            changeMe.getAction(1).getTempEffect().Duration = (byte)((int)changeMe.getAction(1).getTempEffect().Duration + virtues[i].amount);
                        }
                        break;
                    case ItemEffect.criticalHitChange:
                        if (changeMe.getAction(0).hasAttack())
                        {
                            changeMe.getAction(0).setCriticalHitPossibility((ushort)((int)changeMe.getAction(0).getCriticalHitPossibility() + virtues[i].amount));
                        }
                        if (changeMe.getAction(1).hasAttack())
                        {
                            changeMe.getAction(1).setCriticalHitPossibility((ushort)((int)changeMe.getAction(1).getCriticalHitPossibility() + virtues[i].amount));
                        }
                        break;
                    case ItemEffect.bluntDamageChange: changeAttack(changeMe, enmActionTypes.blunt, virtues[i].amount); break;
                    case ItemEffect.sharpDamageChange: changeAttack(changeMe, enmActionTypes.sharp, virtues[i].amount); break;
                    case ItemEffect.elementalDamageChange: changeAttack(changeMe, enmActionTypes.elemental, virtues[i].amount); break;
                    case ItemEffect.magicDamageChange: changeAttack(changeMe, enmActionTypes.magic, virtues[i].amount); break;
                    case ItemEffect.hpHealChange:
                        // Minimum and maximum heal shift by the same amount, so heal 10 to 20 with
                        // amount 5 becomes 15 to 25; actions without that kind of healing are
                        // skipped.
                        for (int j = 0; j < 2; j++)
                        {
                            if (changeMe.getAction(j).hasHpHealing()) changeMe.getAction(j).setHpHealing((ushort)((int)changeMe.getAction(j).getMinHpHeal() + virtues[i].amount), (ushort)((int)changeMe.getAction(j).getMaxHpHeal() + virtues[i].amount));
                        }
                        break;
                    case ItemEffect.spHealChange:
                        for (int j = 0; j < 2; j++)
                        {
                            if (changeMe.getAction(j).hasSpHealing()) changeMe.getAction(j).setSpHealing((ushort)((int)changeMe.getAction(j).getMinSpHeal() + virtues[i].amount), (ushort)((int)changeMe.getAction(j).getMaxSpHeal() + virtues[i].amount));
                        }
                        break;
                    // An effect with no case here changes nothing and only writes a console
                    // message.
                    default: Console.WriteLine("Looks like an itemEffect noone thought of occured!!"); break;
                }
            }
        }

        /// <summary>
        /// subroutine of applyToHero
        /// applies attack apllification to hero
        /// </summary>
        /// <param name="her">the hero</param>
        /// <param name="type">the type of attack</param>
        /// <param name="amount">change of the attack</param>
        private void changeAttack(Hero her, enmActionTypes type, short amount)
        {
            ushort[] del;
            //for both abilities
            for (int hLauf = 0; hLauf < 2; hLauf++)
            {
                // hasAttack takes no damage type, so any action with an attack gets its attack of
                // the given type shifted.
                if (her.getAction(hLauf).hasAttack()) //if it has an attack of this kind
                {
                    // Both values of the returned pair are raised by the same amount, e.g. 4 and 8
                    // with amount 2 become 6 and 10.
                    del = her.getAction(hLauf).getAttack(type);
                    her.getAction(hLauf).setAttack(type, (ushort)((int)del[0] + amount), (ushort)((int)del[1] + amount));
                }
            }
        }

        /// <summary>
        /// Builds the name, a blank line, the description and another blank line, then one line per
        /// virtue as "- effect: amount" with one asterisk per remaining enhancement step, e.g. "-
        /// armorChange: 3**" for amount 3 with two steps left.
        /// </summary>
        public string getFullDescription()
        {
            StringBuilder str = new StringBuilder();
            str.Append(this.name);
            str.Append("\n\n");
            str.Append(this.description);
            str.Append("\n\n");
            for (int i = 0; i < virtues.Length; i++)
            {
                str.Append("- ");
                str.Append(virtues[i].itemEffect.ToString());
                str.Append(": ");
                str.Append(virtues[i].amount);
                for (int j = 0; j < virtues[i].enhancables; j++) str.Append("*");
                str.Append("\n");
            }
            return str.ToString();
        }
    }

    /// <summary>
    /// A single item bonus: the stat it touches, a signed amount, and how many more times it can be
    /// enhanced.
    /// </summary>
    public class HeroItemVirtue
    {

        /// <summary>used for enhancement. 
        /// If a hero-item has virtues with enhancables, then this item can be enhanced by increasing its virtues,
        /// every time some points are added to them on the data of this number.</summary>
        public byte enhancables;

        public ItemEffect itemEffect;

        public short amount;

        public HeroItemVirtue() { }
        /// <summary>
        /// Same text as a virtue line in getFullDescription, but with no leading dash and with a
        /// space before the asterisks.
        /// </summary>
        public override string ToString() {
            string ender = "";
            for (int i = 0; i < this.enhancables; i++) ender += "*";
            return "" + this.itemEffect.ToString() + ": " + this.amount + " " + ender;
        }

        /// <summary>
        /// just increases the extent of this virtue
        /// </summary>
        public void enhance() {
            // With no steps left the call does nothing; otherwise it uses up one step.
            if (this.enhancables < 1) return;
            this.enhancables--;
            // The step is amount times ENHANCEMENT_GAIN, made positive and at least 1, so an
            // amount of 0 still grows by 1.
            short originalEnhancement = (short)(this.amount * Constants.ENHANCEMENT_GAIN);
            if (originalEnhancement < 0) originalEnhancement = (short)-originalEnhancement;
            if (originalEnhancement == 0) originalEnhancement = 1;
            if (this.itemEffect == ItemEffect.speedChange) originalEnhancement = (short)-originalEnhancement; //for speed increase the delay has to be lowered
            // Non-speed virtues move up by the step and speedChange moves down, even when the
            // amount is already negative.
            this.amount += originalEnhancement;
        }
    }
}
