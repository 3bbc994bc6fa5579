/*
 * Holds what is granted for an objective: four signed counts and four arrays of new characters,
 * actions, abilities and items. The constructor stores each value as given and the properties only
 * read them back, with no setters, so the counts cannot change after construction.
 */
using System;

namespace PoRoBa
{
    public class Reward
    {
        /// <summary>
        /// Stored as sbyte, so each count lies between -128 and 127; nothing here rejects negative
        /// values.
        /// </summary>
        private sbyte talentPoints;
        private sbyte promotions;
        private sbyte itemEnhancements;
        private sbyte newAbilitySlots;
        /// <summary>
        /// The arrays are kept by reference, not copied, so later changes to an array passed in
        /// show through the matching property, and a null argument stays null.
        /// </summary>
        private Charakter[] newCharakters;
        private Action[] newActions;
        private HeroAbility[] newAbilities;
        private HeroItem[] newItems;

        public Reward(sbyte talentPoints, sbyte promotions, sbyte itemEnhancements,
            sbyte newAbilitySlots, Charakter[] nuCharakters, Action[] nuActions,
            HeroAbility[] nuAbilities, HeroItem[] nuItems)
        {
            this.talentPoints = talentPoints;
            this.promotions = promotions;
            this.itemEnhancements = itemEnhancements;
            this.newAbilitySlots = newAbilitySlots;
            this.newCharakters = nuCharakters;
            this.newActions = nuActions;
            this.newAbilities = nuAbilities;
            this.newItems = nuItems;
        }

        public sbyte TalentPoints
        {
            get
            {
                return talentPoints;
            }
        }
        public sbyte Promotions
        {
            get
            {
                return promotions;
            }
        }
        public sbyte ItemEnhancements
        {
            get
            {
                return itemEnhancements;
            }
        }
        public sbyte NewAbilitySlots
        {
            get
            {
                return newAbilitySlots;
            }
        }
        public Charakter[] NewCharakters
        {
            get
            {
                return newCharakters;
            }
        }
        public Action[] NewActions
        {
            get
            {
                return newActions;
            }
        }
        public HeroAbility[] NewAbilities
        {
            get
            {
                return newAbilities;
            }
        }
        public HeroItem[] NewItems
        {
            get
            {
                return newItems;
            }
        }
    }
}
