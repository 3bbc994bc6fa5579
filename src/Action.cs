using System;
using System.Collections;

namespace PoRoBa
{
	/// <summary>
	/// An attack, heal or temporary effect that a unit, a map event or a hero ability performs.
	/// The relative hit zone lies around the target as for an attack going up (negative y points
	/// away from the attacker) and is turned to the direction the action comes from.
	/// </summary>
	public class Action
	{
		protected string name;
		protected string description;
		protected ushort apCost;
		protected ushort spCost;
		protected byte range;
		protected bool ignoresCharakters;
		protected bool ignoresLandscape;
		protected Coordinate[] relativeHitZone;
		protected bool hitsEnemies;
		protected bool hitsTeamMates;
		protected ushort attackPoints;
		/// <summary>
		/// Chance of a critical hit in per mille.
		/// </summary>
		protected ushort criticalHitPossibility;

		/// <summary>
		/// Damage range per enmActionTypes index; null when the action does not attack.
		/// </summary>
		protected ushort[] minDamages;
		protected ushort[] maxDamages;

		protected TemporaryEffect tempEffect;
		protected enmActionTypes tempEffectType;

		protected ushort minHpHeal;
		protected ushort maxHpHeal;
		protected ushort minSpHeal;
		protected ushort maxSpHeal;
		protected bool removesTempEffex;

		protected GraphicEffect initiatorGEffect;
		protected GraphicEffect targetGEffect;
		protected GAPIimage projectile;

		/// <summary>
		/// Side length in pixels of the picture from getHitZoneImage.
		/// </summary>
		protected const int HIT_ZONE_IMAGE_SIZE = 20;

		public Action(string name, string description, ushort apCost, ushort spCost, byte range,
			bool ignoresCharakters, bool ignoresLandscape, Coordinate[] relativeHitZone,
			bool hitsEnemies, bool hitsTeamMates, ushort attackPoints, ushort criticalHitPossibility)
		{
			this.name = name;
			this.description = description;
			this.apCost = apCost;
			this.spCost = spCost;
			this.range = range;
			this.ignoresCharakters = ignoresCharakters;
			this.ignoresLandscape = ignoresLandscape;
			this.relativeHitZone = relativeHitZone;
			this.hitsEnemies = hitsEnemies;
			this.hitsTeamMates = hitsTeamMates;
			this.attackPoints = attackPoints;
			this.criticalHitPossibility = criticalHitPossibility;
		}

		#region getter/setter
		public string getName()
		{
			return name;
		}
		public string getDescription()
		{
			return description;
		}
		public ushort getApCost()
		{
			return apCost;
		}
		public ushort getSpCost()
		{
			return spCost;
		}
		public byte getRange()
		{
			return range;
		}
		public void setRange(byte nuRange)
		{
			range = nuRange;
		}
		public bool getIgnoresCharakters()
		{
			return ignoresCharakters;
		}
		public bool getIgnoresLandscape()
		{
			return ignoresLandscape;
		}
		public Coordinate[] getRelativeHitZone()
		{
			return relativeHitZone;
		}
		public bool getHitsEnemies()
		{
			return hitsEnemies;
		}
		public bool getHitsTeamMates()
		{
			return hitsTeamMates;
		}
		public ushort getAttackPoints()
		{
			return attackPoints;
		}
		public void setAttackPoints(ushort nuAttackPoints)
		{
			attackPoints = nuAttackPoints;
		}
		public ushort getCriticalHitPossibility()
		{
			return criticalHitPossibility;
		}
		public void setCriticalHitPossibility(ushort nuPossibility)
		{
			criticalHitPossibility = nuPossibility;
		}

		public bool hasAttack()
		{
			return minDamages != null;
		}
		public ushort[] getMinDamages()
		{
			return minDamages;
		}
		public ushort[] getMaxDamages()
		{
			return maxDamages;
		}
		/// <summary>
		/// Returns { min, max } of one damage type; only for actions that have an attack.
		/// </summary>
		public ushort[] getAttack(enmActionTypes type)
		{
			return new ushort[] {minDamages[(byte)type], maxDamages[(byte)type]};
		}
		/// <summary>
		/// Copies both arrays (one entry per enmActionTypes), as callers refill and reuse them.
		/// </summary>
		public void setAttack(ushort[] mins, ushort[] maxs)
		{
			minDamages = (ushort[])mins.Clone();
			maxDamages = (ushort[])maxs.Clone();
		}
		/// <summary>
		/// Changes one damage type of an action that already has an attack.
		/// </summary>
		public void setAttack(enmActionTypes type, ushort min, ushort max)
		{
			minDamages[(byte)type] = min;
			maxDamages[(byte)type] = max;
		}

		public bool hasTemporaryEffect()
		{
			return tempEffect != null;
		}
		/// <summary>
		/// The unlinked template; each victim gets its own copy through TemporaryEffect.linkTo.
		/// </summary>
		public TemporaryEffect getTempEffect()
		{
			return tempEffect;
		}
		public enmActionTypes getTempEffectType()
		{
			return tempEffectType;
		}
		public void setTemporaryEffect(enmActionTypes type, TemporaryEffect effect)
		{
			tempEffectType = type;
			tempEffect = effect;
		}

		/// <summary>
		/// Removing temporary effects counts as hp healing, so an action that only cures keeps its
		/// healing part when saved.
		/// </summary>
		public bool hasHpHealing()
		{
			return maxHpHeal > 0 || removesTempEffex;
		}
		public bool hasSpHealing()
		{
			return maxSpHeal > 0;
		}
		public ushort getMinHpHeal()
		{
			return minHpHeal;
		}
		public ushort getMaxHpHeal()
		{
			return maxHpHeal;
		}
		public ushort getMinSpHeal()
		{
			return minSpHeal;
		}
		public ushort getMaxSpHeal()
		{
			return maxSpHeal;
		}
		public float getAverageHpHealing()
		{
			return (minHpHeal + maxHpHeal) / 2f;
		}
		public float getAverageSpHealing()
		{
			return (minSpHeal + maxSpHeal) / 2f;
		}
		public bool getRemovesTempEffex()
		{
			return removesTempEffex;
		}
		public void setHpHealing(ushort min, ushort max)
		{
			minHpHeal = min;
			maxHpHeal = max;
		}
		public void setSpHealing(ushort min, ushort max)
		{
			minSpHeal = min;
			maxSpHeal = max;
		}
		/// <param name="removesTempEffex">the removable temporary effects of each unit hit are taken away</param>
		public void setHealing(ushort minHp, ushort maxHp, ushort minSp, ushort maxSp, bool removesTempEffex)
		{
			setHpHealing(minHp, maxHp);
			setSpHealing(minSp, maxSp);
			this.removesTempEffex = removesTempEffex;
		}

		public GraphicEffect getInitiatorGEffect()
		{
			return initiatorGEffect;
		}
		public void setInitiatorGEffect(GraphicEffect effect)
		{
			initiatorGEffect = effect;
		}
		public GraphicEffect getTargetGEffect()
		{
			return targetGEffect;
		}
		public void setTargetGEffect(GraphicEffect effect)
		{
			targetGEffect = effect;
		}
		public GAPIimage getProjectile()
		{
			return projectile;
		}
		public void setProjectile(GAPIimage nuProjectile)
		{
			projectile = nuProjectile;
		}
		#endregion

		#region copies
		/// <summary>
		/// A copy whose values can be changed without touching this action; the pictures are
		/// shared.
		/// </summary>
		public Action clone()
		{
			Action copy = copyBasics();
			if (hasAttack())
				copy.setAttack(minDamages, maxDamages);
			if (hasTemporaryEffect())
				copy.setTemporaryEffect(tempEffectType, tempEffect.clone());
			return copy;
		}

		/// <summary>
		/// get a new action that has more power
		/// </summary>
		/// <param name="level">the level of this action, not the total charakter level</param>
		public Action getLeveledAction(short level)
		{
			// Scaled like TemporaryEffect.getLeveledTempEffect: with a gain of 1.07 and level 2 the
			// factor is about 1.145. Costs, range and critical chance keep the template values.
			float factor = (float)Math.Pow(Constants.GENERAL_LEVEL_GAIN, level);

			Action leveled = copyBasics();
			leveled.attackPoints = (ushort)(attackPoints * factor);
			if (hasAttack())
			{
				leveled.minDamages = new ushort[minDamages.Length];
				leveled.maxDamages = new ushort[maxDamages.Length];
				for (int t = 0; t < minDamages.Length; t++)
				{
					leveled.minDamages[t] = (ushort)(minDamages[t] * factor);
					leveled.maxDamages[t] = (ushort)(maxDamages[t] * factor);
				}
			}
			leveled.setHealing((ushort)(minHpHeal * factor), (ushort)(maxHpHeal * factor),
				(ushort)(minSpHeal * factor), (ushort)(maxSpHeal * factor), removesTempEffex);
			if (hasTemporaryEffect())
				leveled.setTemporaryEffect(tempEffectType, tempEffect.getLeveledTempEffect(level));
			return leveled;
		}

		/// <summary>
		/// A new action with the constructor values, healing and pictures of this one.
		/// </summary>
		private Action copyBasics()
		{
			Action copy = new Action(name, description, apCost, spCost, range, ignoresCharakters,
				ignoresLandscape, (Coordinate[])relativeHitZone.Clone(), hitsEnemies, hitsTeamMates,
				attackPoints, criticalHitPossibility);
			copy.setHealing(minHpHeal, maxHpHeal, minSpHeal, maxSpHeal, removesTempEffex);
			copy.initiatorGEffect = initiatorGEffect;
			copy.targetGEffect = targetGEffect;
			copy.projectile = projectile;
			return copy;
		}
		#endregion

		#region hit zone
		/// <summary>
		/// The map fields the hit zone covers when the action goes from src to tgt; fields off the
		/// map are left out.
		/// </summary>
		public Coordinate[] getHitCoords(Map map, Coordinate src, Coordinate tgt)
		{
			Direction dir = src.directionTo(tgt);
			ArrayList hits = new ArrayList(relativeHitZone.Length);
			for (int i = 0; i < relativeHitZone.Length; i++)
			{
				int x = relativeHitZone[i].X;
				int y = relativeHitZone[i].Y;
				// Quarter turns clockwise: going right, the field ahead (0,-1) becomes (1,0).
				// An action on its own field (Direction.none) keeps the zone as it is.
				Coordinate hit;
				switch (dir)
				{
					case Direction.right:
						hit = new Coordinate(tgt.X - y, tgt.Y + x);
						break;
					case Direction.down:
						hit = new Coordinate(tgt.X - x, tgt.Y - y);
						break;
					case Direction.left:
						hit = new Coordinate(tgt.X + y, tgt.Y - x);
						break;
					default:
						hit = new Coordinate(tgt.X + x, tgt.Y + y);
						break;
				}
				if (map.isValidCoordinate(hit))
					hits.Add(hit);
			}
			return (Coordinate[])hits.ToArray(typeof(Coordinate));
		}

		/// <summary>
		/// A 20x20 picture of the hit zone as for an attack going up: one square per field, red
		/// where the action hits, gray for the target field when it is not hit, dark gray around.
		/// </summary>
		public GAPIimage getHitZoneImage()
		{
			// The grid is square around the target field and at least 3x3; a zone wider than 20
			// fields is cut at the border.
			int extent = 1;
			for (int i = 0; i < relativeHitZone.Length; i++)
			{
				extent = Math.Max(extent, Math.Max(Math.Abs(relativeHitZone[i].X), Math.Abs(relativeHitZone[i].Y)));
			}
			int fields = 2 * extent + 1;
			int cell = Math.Max(1, HIT_ZONE_IMAGE_SIZE / fields);
			// Cells of 3 pixels or more leave a transparent line between neighbours.
			int square = cell >= 3 ? cell - 1 : cell;
			int origin = (HIT_ZONE_IMAGE_SIZE - fields * cell) / 2;

			ushort[] pixels = new ushort[HIT_ZONE_IMAGE_SIZE * HIT_ZONE_IMAGE_SIZE];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = Constants.TRANSP_COLOR;
			for (int fy = -extent; fy <= extent; fy++)
			{
				for (int fx = -extent; fx <= extent; fx++)
				{
					ushort color = GAPIcolor.DarkGray.FirstColor;
					if (fx == 0 && fy == 0)
						color = GAPIcolor.Gray.FirstColor;
					for (int i = 0; i < relativeHitZone.Length; i++)
					{
						if (relativeHitZone[i].X == fx && relativeHitZone[i].Y == fy)
						{
							color = GAPIcolor.Red.FirstColor;
							break;
						}
					}
					int left = origin + (fx + extent) * cell;
					int top = origin + (fy + extent) * cell;
					for (int py = Math.Max(0, top); py < Math.Min(HIT_ZONE_IMAGE_SIZE, top + square); py++)
					{
						for (int px = Math.Max(0, left); px < Math.Min(HIT_ZONE_IMAGE_SIZE, left + square); px++)
						{
							pixels[py * HIT_ZONE_IMAGE_SIZE + px] = color;
						}
					}
				}
			}
			return new GAPIimage(HIT_ZONE_IMAGE_SIZE, HIT_ZONE_IMAGE_SIZE, pixels);
		}
		#endregion

		#region perform
		/// <summary>
		/// The charakter performs this action on the target field. Its costs have already been paid
		/// (Charakter.reduceByAction) and it already faces the target.
		/// </summary>
		public ActionResultReporter performAction(Game game, Charakter initiator, Coordinate target)
		{
			Coordinate source = initiator.getPosition();
			return perform(game, initiator, source, target, getHitCoords(game.Map, source, target));
		}

		/// <summary>
		/// The map event performs this action on every field within its range. An event belongs to
		/// no team, so it affects enemies and teammates alike.
		/// </summary>
		public ActionResultReporter performAction(Game game, MapEvent performer)
		{
			return perform(game, null, performer.Coord, performer.Coord,
				getFieldsAround(game.Map, performer.Coord, performer.Range));
		}

		/// <summary>
		/// The hero unleashes this action through the ability on every field within the ability's
		/// range, its own included.
		/// </summary>
		public ActionResultReporter performAction(Game game, Hero initiator, HeroAbility ability)
		{
			Coordinate source = initiator.getPosition();
			return perform(game, initiator, source, source,
				getFieldsAround(game.Map, source, ability.Range));
		}

		private Coordinate[] getFieldsAround(Map map, Coordinate center, byte radius)
		{
			ArrayList around = Constants.reachTree.getSurroundingFields(map, center, radius, false);
			ArrayList onMap = new ArrayList(around.Count);
			foreach (Coordinate field in around)
			{
				if (map.isValidCoordinate(field))
					onMap.Add(field);
			}
			return (Coordinate[])onMap.ToArray(typeof(Coordinate));
		}

		/// <summary>
		/// Applies the action to every unit on the attacked fields and reports it. Units brought to
		/// 0 HP are left for Game.removeDeads.
		/// </summary>
		/// <param name="initiator">null for a map event</param>
		private ActionResultReporter perform(Game game, Charakter initiator, Coordinate source,
			Coordinate target, Coordinate[] attackedArea)
		{
			Map map = game.Map;
			ArrayList victims = new ArrayList(attackedArea.Length);
			foreach (Coordinate field in attackedArea)
			{
				if (map.getCharakterAt(field) != null)
					victims.Add(field);
			}

			ActionResultReporter report = new ActionResultReporter((byte)victims.Count);
			report.executedAction = this;
			report.source = source;
			report.target = target;
			report.attackedArea = attackedArea;

			for (int i = 0; i < victims.Count; i++)
			{
				Coordinate field = (Coordinate)victims[i];
				Charakter victim = map.getCharakterAt(field);
				report.hitFields[i] = field;

				if (initiator != null)
				{
					bool teamMate = victim.Team == initiator.Team;
					if (teamMate && !hitsTeamMates)
					{
						report.hitType[i] = HitType.NO_TEAMMATES;
						continue;
					}
					if (!teamMate && !hitsEnemies)
					{
						report.hitType[i] = HitType.NO_ENEMIES;
						continue;
					}
					victim.uWereAffectedBy(initiator, game.WorldTicks);
					if (!teamMate)
						initiator.Ganglyon.LastAttacked = victim;
				}

				// Tiles change the odds: the attacker's tile adds to the attack points, the
				// victim's tile to its evasion. E.g. 12 against 10 gives 60/60, a sure hit.
				int attPoints = attackPoints + map.getTileType(source).attackPointModifier;
				int evsPoints = victim.EvasionPoints + map.getTileType(field).attackPointModifier;
				report.attackPoints[i] = attPoints;
				report.evasionPoints[i] = evsPoints;
				float hitRate = 5f * attPoints / (6f * evsPoints);
				if (hitRate >= 1f)
					hitRate = 1f;
				if (!(Constants.randomizer.NextDouble() < hitRate))
				{
					report.hitType[i] = HitType.MISSED;
					continue;
				}

				// From behind (the victim looks the way the action goes) a critical hit is 5 times
				// as likely, from the side 2.5 times.
				float critical = criticalHitPossibility / 1000f;
				Direction attackedFrom = source.directionTo(field);
				if (attackedFrom != Direction.none)
				{
					if (attackedFrom == victim.LookingTo)
						critical *= Constants.BACKSTAB_FACTOR;
					else if (((sbyte)attackedFrom - (sbyte)victim.LookingTo) % 2 != 0)
						critical *= Constants.SIDEATTACK_FACTOR;
				}
				bool isCritical = Constants.randomizer.NextDouble() < critical;
				report.hitType[i] = isCritical ? HitType.CRITICAL_HIT : HitType.NORMAL_HIT;

				if (hasAttack())
				{
					report.damage[i] = new int[minDamages.Length];
					report.attack[i] = new int[minDamages.Length];
					report.defence[i] = new int[minDamages.Length];
					for (int t = 0; t < minDamages.Length; t++)
					{
						Resistency res = victim.getResistency(t);
						int roll = Constants.randomizer.Next(minDamages[t], maxDamages[t] + 1);
						float attack = roll * Constants.RESISTENCY_EFFECT_FACTORS[(byte)res];
						float defence = victim.getArmor(t);
						if (isCritical)
						{
							attack *= Constants.CRITICAL_HIT_DAMAGE_FACTOR;
							defence *= Constants.CRITICAL_HIT_ARMOR_FACTOR;
						}
						report.attack[i][t] = (int)attack;
						// The log shows int.MaxValue as "@": nothing gets through.
						report.defence[i][t] = res == Resistency.immune ? int.MaxValue : (int)defence;
						report.damage[i][t] = victim.takeDamage(Math.Max(0, (int)attack - (int)defence));
					}
				}

				if (removesTempEffex)
					victim.removeAllTemporaryEffects(map);
				if (maxHpHeal > 0)
					report.hpHealing[i] = victim.takeHpHealing(Constants.randomizer.Next(minHpHeal, maxHpHeal + 1));
				if (maxSpHeal > 0)
					report.spHealing[i] = victim.takeSpHealing(Constants.randomizer.Next(minSpHeal, maxSpHeal + 1));

				if (hasTemporaryEffect())
				{
					// The victim's resistance scales its copy; a team change goes over to the
					// initiator's team. The first round takes effect right away.
					byte team = initiator != null ? initiator.Team : victim.Team;
					TemporaryEffect linked = tempEffect.linkTo(tempEffectType, team, victim);
					victim.addTemporaryEffect(linked, map);
					report.tempEffect[i] = linked.execute(map);
				}
			}
			return report;
		}
		#endregion

		#region description
		/// <summary>
		/// Rows of { name, amount, explanation } for a StatsBox.
		/// </summary>
		public ArrayList getFullDescription()
		{
			ArrayList stats = new ArrayList(25);
			stats.Add(makeStatStrings(name, "", "name of the action"));
			stats.Add(makeStatStrings("", "", ""));
			stats.Add(makeStatStrings(description, "", "short description of this action"));
			stats.Add(makeStatStrings("", "", ""));

			stats.Add(makeStatStrings("AP cost", apCost, "action-points it takes to perform this action"));
			stats.Add(makeStatStrings("SP cost", spCost, "special-points it takes to perform this action"));
			stats.Add(makeStatStrings("range", range, "how many fields away the target may be"));
			stats.Add(makeStatStrings("hit zone", relativeHitZone.Length, "how many fields around the target are hit"));
			stats.Add(makeStatStrings("attack points", attackPoints, "how well this action hits against evasion points"));
			stats.Add(makeStatStrings("critical hits", (criticalHitPossibility / 10f) + "%",
				"chance of a critical hit; five times as high from behind, 2.5 times from the side"));
			stats.Add(makeStatStrings("hits enemies", hitsEnemies ? "yes" : "no", "whether enemies are affected"));
			stats.Add(makeStatStrings("hits teammates", hitsTeamMates ? "yes" : "no", "whether teammates are affected"));
			if (ignoresLandscape)
				stats.Add(makeStatStrings("ignores landscape", "", "reaches targets behind obstacles"));
			if (ignoresCharakters)
				stats.Add(makeStatStrings("ignores charakters", "", "reaches targets behind other charakters"));

			if (hasAttack())
			{
				stats.Add(makeStatStrings(" - damages -", "", ""));
				for (int t = 0; t < minDamages.Length; t++)
				{
					stats.Add(makeStatStrings(" ~" + Constants.EFFECT_TYPE_NAMES[t], minDamages[t] + "-" + maxDamages[t],
						Constants.EFFECT_TYPE_NAMES[t] + " damage, before resistency and armor"));
				}
			}
			if (maxHpHeal > 0)
				stats.Add(makeStatStrings("hp healing", minHpHeal + "-" + maxHpHeal, "health-points given back"));
			if (hasSpHealing())
				stats.Add(makeStatStrings("sp healing", minSpHeal + "-" + maxSpHeal, "special-points given back"));
			if (removesTempEffex)
				stats.Add(makeStatStrings("removes effects", "", "takes away the removable temporary effects"));

			if (hasTemporaryEffect())
			{
				stats.Add(makeStatStrings(" - " + Constants.EFFECT_TYPE_NAMES[(byte)tempEffectType] + " temporary effect -", "",
					"resistency against " + Constants.EFFECT_TYPE_NAMES[(byte)tempEffectType] + " weakens it"));
				stats.AddRange(tempEffect.getCommentedStats());
			}
			stats.TrimToSize();
			return stats;
		}

		/// <summary>
		/// The same as getFullDescription.
		/// </summary>
		public ArrayList getCommentedStats()
		{
			return getFullDescription();
		}

		private string[] makeStatStrings(string statName, object amount, string description)
		{
			return new string[] {statName, amount.ToString(), description};
		}
		#endregion
	}
}
