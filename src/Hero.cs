using System;
using System.Collections;

namespace PoRoBa{
	/// <summary>
	/// Ein Held: ein Charakter mit Namen, Beschreibung, Fähigkeiten, Gegenständen und Talentstufen.
	/// </summary>
	public class Hero : Charakter{
		/// <summary>
		/// Die Talente eines Helden.
		/// </summary>
		public enum HeroTalent:int{
			robustness=0,
			dexterity=1,
			concentrate=2,
			power=3
		}

		/// <summary>
		/// Die Beschreibung des Helden.
		/// </summary>
		protected string description;
		/// <summary>
		/// Die maximale Anzahl an Fähigkeiten.
		/// </summary>
		protected sbyte maxAbilityNumber;
		/// <summary>
		/// Die Fähigkeiten des Helden.
		/// </summary>
		protected HeroAbility[] abilities;
		/// <summary>
		/// Die Gegenstände des Helden.
		/// </summary>
		protected HeroItem[] items;
		/// <summary>
		/// Die aktuellen Stufen der Talente.
		/// </summary>
		private sbyte[] talentLevels;
		/// <summary>
		/// Die maximalen Stufen der Talente.
		/// </summary>
		private sbyte[] maxTalentLevels;

		/// <summary>
		/// Die Beschreibung des Helden.
		/// </summary>
		public string Description{
			get{return description;}
		}

		/// <summary>
		/// Die Fähigkeiten des Helden.
		/// </summary>
		public HeroAbility[] Abilities{
			get{return abilities;}
			set{abilities=value;}
		}

		/// <summary>
		/// Die Gegenstände des Helden.
		/// </summary>
		public HeroItem[] Items{
			get{return items;}
			set{items=value;}
		}

		/// <summary>
		/// Die maximale Anzahl an Fähigkeiten (nie kleiner als 0).
		/// </summary>
		public sbyte MaxAbilityNumber{
			get{return maxAbilityNumber;}
			set{
				maxAbilityNumber=value;
				if(maxAbilityNumber<0)maxAbilityNumber=0;
			}
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="baseCharakter">Der Charakter, dessen Grundwerte übernommen werden.</param>
		/// <param name="name">Der Name des Helden.</param>
		/// <param name="description">Die Beschreibung des Helden.</param>
		/// <param name="detailPic">Das Detailbild.</param>
		/// <param name="heroAbilities">Die Fähigkeiten.</param>
		/// <param name="maxAbilityNumber">Die maximale Anzahl an Fähigkeiten.</param>
		/// <param name="heroItems">Die Gegenstände.</param>
		public Hero(Charakter baseCharakter,string name,string description,GAPIimage detailPic,HeroAbility[] heroAbilities,sbyte maxAbilityNumber,HeroItem[] heroItems){
			seeRange=baseCharakter.OriginalSeeRange;
			seeThrough=baseCharakter.SeesThrough;
			// Heroes always have exactly two actions; getLeveledCharakter and clone index 0 and 1
			// directly.
			actions=new Action[2];
			evasionPoints=baseCharakter.OriginalEvasionPoints;
			basicArmor=baseCharakter.OriginalBasicArmor;
			resistencies=baseCharakter.getAllResistencies();
			maxHP=baseCharakter.OriginalMaxHP;
			hp=maxHP;
			// int.MaxValue keeps a hero's remaining life time from running out.
			restLiveTime=int.MaxValue;
			turnDelay=baseCharakter.OriginalTurnDelay;
			maxAP=baseCharakter.OriginalMaxAP;
			maxSP=baseCharakter.OriginalMaxSP;
			specialPoints=maxSP;
			hpRegRate=baseCharakter.OriginalHpRegRate;
			spRegRate=baseCharakter.OriginalSpRegRate;
			actions[0]=baseCharakter.getAction(0);
			actions[1]=baseCharakter.getAction(1);
			lookingTo=Direction.up;
			standPix=baseCharakter.getMapStandPix();
			movePix=baseCharakter.getMovePix();
			gotHurtPix=baseCharakter.getGotHurtPix();
			this.name=name;
			this.description=description;
			this.maxAbilityNumber=maxAbilityNumber;
			this.detailPic=detailPic;
			abilities=heroAbilities;
			items=heroItems;
			restPromotions=-1;
			temporaryEffects=new ArrayList();
			ganglyon=new Ganglyon();
			maxTalentLevels=new sbyte[4];
			// Every talent starts with a maximum of MAX_LEVELS_PER_TALENT and a current level of 0.
			for(int i=0;i<4;i++)maxTalentLevels[i]=Constants.MAX_LEVELS_PER_TALENT;
			talentLevels=new sbyte[4];
			for(int i=0;i<4;i++)talentLevels[i]=0;
			legalTargets=new ArrayList();
			restAps=new ArrayList();
			previousTile=new ArrayList();
			// This must run last, after every base value and list has been set.
			computeCurrentValues();
		}

		/// <summary>
		/// Gibt eine Kopie des Helden zurück, die auf die Talentstufen angepasst ist.
		/// </summary>
		/// <returns>Der angepasste Held.</returns>
		public Hero getLeveledCharakter(){
			Hero leveled=(Hero)clone();
			// Each point in any talent raises the general level by HERO_TALENT_GENERAL_LEVELS;
			// with 2+1+0+3 points and a constant of 2, the clone gets relative level 12 before the
			// talent bonuses are applied.
			int generalLevels=(talentLevels[0]+talentLevels[1]+talentLevels[2]+talentLevels[3])*Constants.HERO_TALENT_GENERAL_LEVELS;
			leveled.relativeLevel=(short)generalLevels;
			// The general level adjustment runs first, so the per-talent multipliers below scale
			// this object's unadjusted values and overwrite what adjustToRelativeLevel set for
			// those fields.
			leveled.adjustToRelativeLevel();
			float talentLevel;
			//Robustheit
			if(talentLevels[0]>0){
				talentLevel=talentLevels[0]*Constants.HERO_TALENT_TALENT_LEVELS;
				// Values grow geometrically: each talent level is HERO_TALENT_TALENT_LEVELS steps
				// of GENERAL_LEVEL_GAIN, and the cast to int truncates, so small bases can stay
				// unchanged at low levels.
				leveled.maxHP=(int)(maxHP*Math.Pow(Constants.GENERAL_LEVEL_GAIN,talentLevel));
				leveled.basicArmor=(int)(basicArmor*Math.Pow(Constants.GENERAL_LEVEL_GAIN,talentLevel));
			}
			//Geschicklichkeit
			if(talentLevels[1]>0){
				talentLevel=talentLevels[1]*Constants.HERO_TALENT_TALENT_LEVELS;
				leveled.maxAP=(int)(maxAP*Math.Pow(Constants.AP_LEVEL_GAIN,talentLevel));
				leveled.evasionPoints=(int)(evasionPoints*Math.Pow(Constants.GENERAL_LEVEL_GAIN,talentLevel));
				// Attack points are read from the clone's actions, which were already
				// level-adjusted, while max AP and evasion use this hero's base values.
				leveled.actions[0].setAttackPoints((ushort)(leveled.actions[0].getAttackPoints()*Math.Pow(Constants.GENERAL_LEVEL_GAIN,talentLevel)));
				leveled.actions[1].setAttackPoints((ushort)(leveled.actions[1].getAttackPoints()*Math.Pow(Constants.GENERAL_LEVEL_GAIN,talentLevel)));
			}
			double factor;
			//Konzentration
			if(talentLevels[2]>0){
				talentLevel=talentLevels[2]*Constants.HERO_TALENT_TALENT_LEVELS;
				leveled.maxSP=(int)(maxSP*Math.Pow(Constants.SP_LEVEL_GAIN,talentLevel));
				leveled.spRegRate=(float)(spRegRate*Math.Pow(Constants.SP_LEVEL_GAIN,talentLevel));
				// Critical hit chance is read from this hero's actions, not the clone's, and the
				// result is truncated to ushort.
				leveled.actions[0].setCriticalHitPossibility((ushort)(actions[0].getCriticalHitPossibility()*Math.Pow(Constants.GENERAL_LEVEL_GAIN,talentLevel)));
				leveled.actions[1].setCriticalHitPossibility((ushort)(actions[1].getCriticalHitPossibility()*Math.Pow(Constants.GENERAL_LEVEL_GAIN,talentLevel)));
				// Healing scales with the SP gain rate, not the general gain; a heal range of 10
				// to 20 with factor 1.5 becomes 15 to 30.
				factor=Math.Pow(Constants.SP_LEVEL_GAIN,talentLevel);
				for(int actionIndex=0;actionIndex<2;actionIndex++){
					if(leveled.actions[actionIndex].hasHpHealing())leveled.actions[actionIndex].setHpHealing((ushort)(leveled.actions[actionIndex].getMinHpHeal()*factor),(ushort)(leveled.actions[actionIndex].getMaxHpHeal()*factor));
					if(leveled.actions[actionIndex].hasSpHealing())leveled.actions[actionIndex].setSpHealing((ushort)(leveled.actions[actionIndex].getMinSpHeal()*factor),(ushort)(leveled.actions[actionIndex].getMaxSpHeal()*factor));
				}
			}
			//Kraft
			if(talentLevels[3]>0){
				talentLevel=talentLevels[3]*Constants.HERO_TALENT_TALENT_LEVELS;
				// HP regeneration is scaled from the clone's own rate, so it stacks on the
				// relative level adjustment.
				leveled.hpRegRate=(float)(leveled.hpRegRate*Math.Pow(Constants.GENERAL_LEVEL_GAIN,talentLevel));
				// The two arrays are shared between both actions and refilled completely for each
				// one before setAttack is called.
				ushort[] minAttack=new ushort[4];
				ushort[] maxAttack=new ushort[4];
				factor=Math.Pow(Constants.GENERAL_LEVEL_GAIN,talentLevel);
				for(int actionIndex=0;actionIndex<2;actionIndex++){
					if(!leveled.actions[actionIndex].hasAttack())continue;
					// The loop covers four attack types, so enmActionTypes must provide at least
					// the values 0 to 3.
					for(int type=0;type<4;type++){
						minAttack[type]=(ushort)(leveled.actions[actionIndex].getAttack((enmActionTypes)type)[0]*factor);
						maxAttack[type]=(ushort)(leveled.actions[actionIndex].getAttack((enmActionTypes)type)[1]*factor);
					}
					leveled.actions[actionIndex].setAttack(minAttack,maxAttack);
				}
			}
			// Items are applied to the leveled copy, on its values after the talents, and its current
			// values and pools follow; the campaign's hero keeps its own values.
			leveled.computeCurrentValues();
			for(int i=0;i<items.Length;i++){
				items[i].applyToHero(leveled);
			}
			leveled.computeCurrentValues();
			leveled.hp=leveled.cMaxHP;
			leveled.specialPoints=leveled.cMaxSP;
			return leveled;
		}

		/// <summary>
		/// Erzeugt eine Kopie des Helden.
		/// </summary>
		/// <returns>Die Kopie.</returns>
		public override Charakter clone(){
			// The copy is built through the constructor from a new base Charakter, so talent
			// levels start at 0 and the current values are recomputed. The copy gets its own
			// resistencies; the abilities and items arrays are passed through and are not given their own arrays.
			Hero copy=new Hero(new Charakter("",seeRange,seeThrough,maxHP,turnDelay,maxAP,maxSP,evasionPoints,basicArmor,(Resistency[])resistencies.Clone(),hpRegRate,spRegRate,actions[0].clone(),actions[1].clone(),standPix,movePix,gotHurtPix,detailPic,ganglyon.clone()),name,description,detailPic,abilities,maxAbilityNumber,items);
			// The constructor resets the maximum talent levels to 5, so the real maxima have to be
			// copied over afterwards.
			copy.setMaxTalentLevels(HeroTalent.concentrate,getMaxTalentLevels(HeroTalent.concentrate));
			copy.setMaxTalentLevels(HeroTalent.dexterity,getMaxTalentLevels(HeroTalent.dexterity));
			copy.setMaxTalentLevels(HeroTalent.power,getMaxTalentLevels(HeroTalent.power));
			copy.setMaxTalentLevels(HeroTalent.robustness,getMaxTalentLevels(HeroTalent.robustness));
			return copy;
		}

		/// <summary>
		/// Gibt die maximale Stufe eines Talents zurück.
		/// </summary>
		/// <param name="talent">Das Talent.</param>
		/// <returns>Die maximale Stufe.</returns>
		public sbyte getMaxTalentLevels(HeroTalent talent){
			return maxTalentLevels[(int)talent];
		}

		/// <summary>
		/// Setzt die maximale Stufe eines Talents (nie kleiner als 0).
		/// </summary>
		/// <param name="talent">Das Talent.</param>
		/// <param name="nuValue">Die neue maximale Stufe.</param>
		public void setMaxTalentLevels(HeroTalent talent,sbyte nuValue){
			if(nuValue<0)nuValue=0;
			maxTalentLevels[(int)talent]=nuValue;
		}

		/// <summary>
		/// Gibt die Stufen eines Talents zurück, die noch erreicht werden können.
		/// </summary>
		/// <param name="talent">Das Talent.</param>
		/// <returns>Die maximale Stufe weniger der aktuellen.</returns>
		public sbyte getRestTalentLevels(HeroTalent talent){
			return (sbyte)(maxTalentLevels[(int)talent]-talentLevels[(int)talent]);
		}

		/// <summary>
		/// Gibt die aktuelle Stufe eines Talents zurück.
		/// </summary>
		/// <param name="talent">Das Talent.</param>
		/// <returns>Die aktuelle Stufe.</returns>
		public sbyte getTalentLevels(HeroTalent talent){
			return talentLevels[(int)talent];
		}

		/// <summary>
		/// Setzt die aktuelle Stufe eines Talents (nie kleiner als 0).
		/// </summary>
		/// <param name="talent">Das Talent.</param>
		/// <param name="nuValue">Die neue Stufe.</param>
		public void setTalentLevels(HeroTalent talent,sbyte nuValue){
			if(nuValue<0)nuValue=0;
			talentLevels[(int)talent]=nuValue;
		}

		/// <summary>
		/// Erhöht ein Talent um eine Stufe, solange die maximale Stufe nicht erreicht ist.
		/// </summary>
		/// <param name="talent">Das Talent.</param>
		public void upgradeTalent(HeroTalent talent){
			// Leveling stops at the maximum and never raises an error; a maximum of 0 blocks the
			// talent completely.
			if(talentLevels[(int)talent]>=maxTalentLevels[(int)talent])return;
			talentLevels[(int)talent]++;
		}

		/// <summary>
		/// Passt den Helden samt Fähigkeiten an eine Stufe an; die Gegenstände wendet
		/// getLeveledCharakter an.
		/// </summary>
		/// <param name="adjustTo">Die Stufe.</param>
		protected override void setCharakterToLevel(short adjustTo){
			// Abilities are replaced in place by their leveled versions; items are applied once, by
			// getLeveledCharakter.
			for(int i=0;i<abilities.Length;i++){
				abilities[i]=abilities[i].getLeveledAbility(adjustTo);
			}
			base.setCharakterToLevel(adjustTo);
		}

		/// <summary>
		/// Aktualisiert die Fähigkeiten pro Weltzeittick.
		/// </summary>
		/// <param name="worldTime">Die Weltzeit.</param>
		/// <returns>Das Ergebnis des Charakters.</returns>
		public override bool worldTick(uint worldTime){
			for(int i=0;i<abilities.Length;i++)abilities[i].tickUpdate(worldTime);
			return base.worldTick(worldTime);
		}

		/// <summary>
		/// Aktualisiert die Fähigkeiten zu Beginn einer Runde.
		/// </summary>
		/// <param name="map">Die Map.</param>
		/// <returns>Der Bericht zum Rundenstart.</returns>
		public override StartRoundReporter startRound(Map map){
			for(int i=0;i<abilities.Length;i++)abilities[i].turnUpdate(this,map);
			return base.startRound(map);
		}

		/// <summary>
		/// Setzt eine Resistenz; Werte unter 0 ergeben keine Abwehr, Werte über 4 Immunität.
		/// </summary>
		/// <param name="whichOne">Der Angriffstyp.</param>
		/// <param name="nuValue">Der neue Wert.</param>
		public void setResistency(enmActionTypes whichOne,int nuValue){
			// Values from 0 to 4 are cast straight to Resistency, so that enum must use those
			// numbers in its order.
			if(nuValue<0)resistencies[(int)whichOne]=Resistency.noDefence;
			else if(nuValue>4)resistencies[(int)whichOne]=Resistency.immune;
			else resistencies[(int)whichOne]=(Resistency)nuValue;
		}

		public override string ToString(){
			return name;
		}
	}
}
