/*
 * Holds the outcome of one executed action as parallel arrays: index i of hitFields, hitType,
 * attackPoints, evasionPoints, damage, attack, defence, hpHealing, spHealing and tempEffect all
 * describe the same hit field. The constructor sizes every per-field array to the same count, and
 * toString walks hitFields to build a text summary.
 */
using System;

namespace PoRoBa
{
    public class ActionResultReporter
    {

        public Action executedAction;
        public Coordinate source;
        public Coordinate target;
        public Coordinate[] hitFields;
        public Coordinate[] attackedArea;
        public HitType[] hitType;
        public int[] attackPoints;
        public int[] evasionPoints;
        public int[][] damage;
        public int[][] attack;
        public int[][] defence;
        public int[] hpHealing;
        public int[] spHealing;
        public TemporaryEffectReporter[] tempEffect;
       
        /// <summary>
        /// numHittenFields fixes the length of every per-field array and, being a byte, caps it at
        /// 255; executedAction and attackedArea stay null and source and target stay (0,0) until
        /// assigned.
        /// </summary>
        public ActionResultReporter(byte numHittenFields)
        {
            this.hitFields = new Coordinate[numHittenFields];
            this.hitType = new HitType[numHittenFields];
            this.attackPoints = new int[numHittenFields];
            this.evasionPoints = new int[numHittenFields];
            // damage, attack and defence are jagged: only the outer arrays are created here, and
            // each inner entry stays null until filled.
            this.damage = new int[numHittenFields][];
            this.attack = new int[numHittenFields][];
            this.defence = new int[numHittenFields][];
            this.hpHealing = new int[numHittenFields];
            this.spHealing = new int[numHittenFields];
            this.tempEffect = new TemporaryEffectReporter[numHittenFields];
        }

        public string toString()
        {
            string result = "";
            result += this.executedAction.getName();
            result += "source: "+this.source.ToString()+"\n";
            // The bound is hitFields.Length, so hitType and damage must be at least as long, which
            // the constructor provides.
            for (byte i = 0; i<this.hitFields.Length;i++)
            {
                result += "++ "+this.hitFields[i].ToString()+": "+this.hitType[i].ToString()+"\n";
                result += "++ Damage: "+this.damage[i]+" hp\n";
            }
            return result;
        }
    }
}
