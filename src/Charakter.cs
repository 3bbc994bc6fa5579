namespace PoRoBa
{
	using System;
	using System.Collections;

/*
 Diese Klasse beschreibt alle Charaktere, auch die, die man selber steuert.
 */
public class Charakter
{
#region members
	protected string name;
	protected short relativeLevel = 0;
	protected byte team;

	protected Action[] actions;
	protected Coordinate position;

	protected byte seeRange;
	protected bool seeThrough;
	
	protected int restLiveTime;
	
	protected Direction lookingTo = Direction.up;

	protected State state = State.standing;

	protected GAPIimage[] standPix;
	protected GAPIimage[] movePix;
	protected GAPIimage[] gotHurtPix;
	protected GAPIimage detailPic;
	
	protected int basicArmor;
	protected Resistency[] resistencies;
	protected int evasionPoints;
	protected Ganglyon ganglyon;
	protected ScriptBehaviour scriptBehaviour;

	protected int maxHP;

	protected int maxSP;

	protected int maxAP;


	protected int turnDelay;

	protected ushort timesLeveled = 0;
	protected short restPromotions = 0;

	protected ArrayList temporaryEffects;

	protected float hpRegRate;
	protected float spRegRate;

	protected ArrayList seenCoords;
	protected int actionPoints;
	
	protected int hp;
	protected int specialPoints;

	protected ArrayList legalTargets;
	protected ArrayList restAps;
	protected ArrayList previousTile;
	
	//pseudo-final fields:
	protected short cSeeRange;
	protected byte cTeam;
	protected int cBasicArmor;
	protected int cEvasionPoints;
	
	protected int cMaxHP;
	protected int cMaxSP;
	protected int cMaxAP;
	protected int cTurnDelay;

	protected float cHpRegRate;
	protected float cSpRegRate;

	protected enum State : byte {standing, moving, gotHurt};
#endregion

#region c'tors
public Charakter() 
	{
		seeRange = 0;

		actions = new Action[2];
		
		evasionPoints=0;
		basicArmor=0;
		resistencies=new Resistency[]{Resistency.normal,Resistency.normal,Resistency.normal,Resistency.normal};
		name="dummy";
		
		maxHP = 1;
		hp = maxHP;
		turnDelay = 55555;
		maxAP = 0;
		maxSP = 0;
		restLiveTime = 0;
		specialPoints = 0;
		hpRegRate = 0;
		spRegRate = 0;
		
		actions[0] = null;
		actions[1] = null;

		lookingTo = Direction.up;

		standPix = new GAPIimage[4];
		movePix = new GAPIimage[4];
		gotHurtPix = new GAPIimage[4];
		detailPic = null;

		temporaryEffects = new ArrayList();

		ganglyon = new Ganglyon();

		legalTargets = new ArrayList();
		restAps = new ArrayList();
		previousTile = new ArrayList();

		computeCurrentValues();
	}

	public Charakter(string name, byte seeRange, bool seesThru, int maxHP, int speed,
		int maxActionPoints, int maxSpecialPoints,
		int evasionPoints, int basicArmor, Resistency[] resistencies, float hpRegRate, float spRegRate,
		Action action1, Action action2, GAPIimage[] standPix, GAPIimage[] movePix, GAPIimage[] gotHurtPix,
		GAPIimage detailPic, Ganglyon ganglyon)
	{

		this.seeRange = seeRange;
		seeThrough = seesThru;

		actions = new Action[2];

		this.evasionPoints = evasionPoints;
		this.basicArmor = basicArmor;
		this.resistencies = resistencies;

		this.name=name;
		this.maxHP=maxHP;
		hp=maxHP;
		turnDelay=speed;
		maxAP=maxActionPoints;
		maxSP=maxSpecialPoints;
		specialPoints=maxSP;
		this.hpRegRate = hpRegRate;
		this.spRegRate = spRegRate;

		actions[0]=action1;
		actions[1]=action2;

		lookingTo = Direction.up;
		this.standPix = standPix;
		this.movePix = movePix;
		this.gotHurtPix=gotHurtPix;
		this.detailPic = detailPic;

		restLiveTime = Int32.MaxValue;

		// The ganglyon is cloned, so this charakter does not share orders with the source
		// template.
		this.ganglyon=ganglyon.clone();

		temporaryEffects = new ArrayList();

		legalTargets = new ArrayList();
		restAps = new ArrayList();
		previousTile = new ArrayList();

		computeCurrentValues();
	}
#endregion
#region pure getter/setter
public string Name {get{return name;} set{name = value;}}

/// <summary>
/// Direction.none is ignored, so the facing always stays a valid index for the picture arrays.
/// </summary>
public Direction LookingTo   {get{return lookingTo;} set {if(value != Direction.none) lookingTo = value;}}

public bool SeesThrough {get{return seeThrough;}}

public short RestPromotions {get{return restPromotions;} set{restPromotions = System.Math.Max(value,(short)0);}}

public int RestLiveTime {get{return restLiveTime;} set{restLiveTime=value;}}

public byte Team {get{return cTeam;}}
public ScriptBehaviour ScriptBehaviour {get{return scriptBehaviour;}}
public int MaxHP {get{return cMaxHP;}}
public int MaxSP {get{return cMaxSP;}}
public int MaxAP {get{return cMaxAP;}}
public int TurnDelay {get{return cTurnDelay;}}
public float HpRegRate {get{return cHpRegRate;}}
public float SpRegRate {get{return cSpRegRate;}}
public int BasicArmor {get{return cBasicArmor;}}
public byte SeeRange {get{return (byte)cSeeRange;}}
public int EvasionPoints {get{return cEvasionPoints;}}

public byte OriginalTeam   {get{return team; } }
public int OriginalMaxHP {get{return maxHP;} set{if (value < 1) maxHP=1;else maxHP=value; computeCurrentValues();}}
public int OriginalMaxSP {get{return maxSP;} set{if (value < 0) maxSP=0;else maxSP=value; computeCurrentValues();}}
public int OriginalMaxAP {get{return maxAP;} set{if (value < 1) maxAP=1;else maxAP=value; computeCurrentValues();}}
public int OriginalTurnDelay {get{return turnDelay;} set{if (value < 1) turnDelay=1;else turnDelay=value; computeCurrentValues();}}
public float OriginalHpRegRate {get{return hpRegRate;} set{hpRegRate=value; computeCurrentValues();}}
public float OriginalSpRegRate {get{return spRegRate;} set{spRegRate=value; computeCurrentValues();}}
public int OriginalBasicArmor {get{return basicArmor;} set{if (value < 0) basicArmor=0;else basicArmor=value; computeCurrentValues();}}
public byte OriginalSeeRange {get{return seeRange;} set{seeRange=value; computeCurrentValues();}}
public int OriginalEvasionPoints {get{return evasionPoints;} set{if (value < 0) evasionPoints=0;else evasionPoints=value; computeCurrentValues();}}


public int HP {get{return hp;} set{if (value < 0) hp = 0; else if (value > cMaxHP) hp = cMaxHP; else hp = value;}}
public int SP {get{return specialPoints;} set{if (value < 0) specialPoints = 0;else if (value > cMaxSP) specialPoints = cMaxSP;else specialPoints = value;}}
public int ActionPoints {get {return actionPoints;} set{if (value < 0)  actionPoints = 0;else if (value > cMaxAP)actionPoints = cMaxAP;else actionPoints = value;}}

public Ganglyon Ganglyon {get{return ganglyon;}}

public void setAction(Action act, int actionNumber) {actions[actionNumber] = act;}

public void setOriginalTeam(byte teamNo) 
{
	team=teamNo;
	computeCurrentValues();
}

public void setRelativeLevel(short nuRelativeLevel) {relativeLevel = nuRelativeLevel;}
#endregion
#region  getter

/// <summary>
/// Returns a shallow copy, so callers can't change the stored list of seen tiles.
/// </summary>
public System.Collections.ArrayList SeenCoords {get{return (System.Collections.ArrayList) seenCoords.Clone();}}

public int getArmor(enmActionTypes type){return (int)(cBasicArmor*Constants.RESISTENCY_ARMOR_FACTORS[(byte)resistencies[(byte)type]]);}
public int getArmor(int type){return (int)(cBasicArmor*Constants.RESISTENCY_ARMOR_FACTORS[(byte)resistencies[type]]);}
public Action getAction(int actionNumber) { return actions[actionNumber];}
public Resistency getResistency(enmActionTypes typ) {return resistencies[(byte)typ];}
public Resistency getResistency(int type) {return resistencies[type];}
public Resistency[] getAllResistencies() {return resistencies;}

public GAPIimage[] getMapStandPix() {return standPix;}
public GAPIimage[] getMovePix() {return movePix;}
public GAPIimage[] getGotHurtPix() {return gotHurtPix;}

public Coordinate getPosition() {return position;}
public short getRelativeLevel() {return relativeLevel;}
public ArrayList getLinkedTempEffects() {return temporaryEffects;}

public GAPIimage getPic()
{ 
	switch (state)
	{
		case State.standing:
			return standPix[(sbyte)lookingTo];
		case State.moving:
			return movePix[(sbyte)lookingTo];
		default:
			return gotHurtPix[(sbyte)lookingTo];
	}
}
public GAPIimage getPic(Direction direction)
{
	if(direction != Direction.none)
		return standPix[(sbyte)direction];
	else
		return standPix[0];
}
public virtual GAPIimage getDetailPic() {return detailPic;}

public override string ToString() {return name;}
#endregion
#region actions
public ArrayList getCommentedStats()
{
	ArrayList stats = new ArrayList(25);
	
	if (restPromotions > 0)
	{
		string stars = "";
		for(int i = 0;i<restPromotions;i++) stars=stars + "*";
		stats.Add(makeStatStrings("promotions left",stars,"how often this charakter can be promoted"));
	}
	stats.Add(makeStatStrings("see-range",seeRange,"how far this unit can look"));
	if (seeThrough) stats.Add(makeStatStrings("through-vision","",
		"can see through landscape and other charakters"));
	stats.Add(makeStatStrings("recovery-time",turnDelay ,"world-ticks between two turns"));
	stats.Add(makeStatStrings("max HP",maxHP ,"maximum amount of health-points"));
	stats.Add(makeStatStrings("max AP",maxAP ,"maximum amount of action-points"));
	stats.Add(makeStatStrings("max SP",maxSP ,"maximum amount of special-points"));
	stats.Add(makeStatStrings("evasion points",evasionPoints ,"how good this charakter can evade attacks"));
	stats.Add(makeStatStrings("basic armor",basicArmor ,"how much damage-points the armor can absorb"));
	stats.Add(makeStatStrings("hp regeneration",(hpRegRate
		*100)+"%" ,"percentage of recovered health points per pause turn"));
	stats.Add(makeStatStrings("sp regeneration",(spRegRate*100)+"%" ,"percentage of recovered special points per pause turn"));

	stats.Add(makeStatStrings(" - resistencies -","",""));

	stats.Add(makeStatStrings(" ~"+Constants.EFFECT_TYPE_NAMES[0],
		res2String(resistencies[0]),"resistency against "+Constants.EFFECT_TYPE_NAMES[0]+" attacks"));
	stats.Add(makeStatStrings(" ~"+Constants.EFFECT_TYPE_NAMES[1],
		res2String(resistencies[1]),"resistency against "+Constants.EFFECT_TYPE_NAMES[1]+" attacks"));
	stats.Add(makeStatStrings(" ~"+Constants.EFFECT_TYPE_NAMES[2],
		res2String(resistencies[2]),"resistency against "+Constants.EFFECT_TYPE_NAMES[2]+" attacks"));
	stats.Add(makeStatStrings(" ~"+Constants.EFFECT_TYPE_NAMES[3],
		res2String(resistencies[3]),"resistency against "+Constants.EFFECT_TYPE_NAMES[3]+" attacks"));
	
	stats.TrimToSize();
	return stats;
}

private string res2String(Resistency res)
{
	switch (res)
	{
		case Resistency.immune:
			return "immune";
		case Resistency.noDefence:
			return "defless";
		case Resistency.normal:
			return "normal";
		case Resistency.strong:
			return "strong";
		case Resistency.weak:
			return "weak";
		default:
			return "";
	}
}

private string[] makeStatStrings(string statName, object amount, string description)
{
	return new string[]{statName,amount.ToString(),description};
}

public virtual Charakter clone()
{
	return new Charakter(name,seeRange,seeThrough,maxHP,turnDelay,maxAP,maxSP,
		evasionPoints,basicArmor,(Resistency[]) resistencies.Clone(),hpRegRate,spRegRate,
		actions[0],actions[1],standPix,movePix,gotHurtPix, detailPic, ganglyon.clone());
}

public void adjustToRelativeLevel()
{
	setCharakterToLevel(relativeLevel);
	relativeLevel = 0;
}

public bool promote()
{
	if(restPromotions <= 0) return false;

	if(Constants.PROMOTE_ADD_ASTERISK)
	{
		name += "*";
	}

	// Promotion is one level above any pending relative level, applied and then reset.
	setCharakterToLevel((short)(relativeLevel+1));
	relativeLevel = 0;

	restPromotions--;

	return true;
}

protected virtual void setCharakterToLevel(short adjustTo)
{
	// Stats scale geometrically, as base times gain to the power of level. For example, with a
	// gain of 1.1 and level 2, maxHP 100 becomes 121. Each cast truncates toward zero. Both
	// actions must be non-null.
	float level = adjustTo;
	maxHP = (int) (maxHP * System.Math.Pow(Constants.GENERAL_LEVEL_GAIN,level));
	evasionPoints = (int) (evasionPoints * System.Math.Pow(Constants.GENERAL_LEVEL_GAIN,level));
	basicArmor = (int) (basicArmor * System.Math.Pow(Constants.GENERAL_LEVEL_GAIN,level));
	
	maxAP = (int) (maxAP * System.Math.Pow(Constants.AP_LEVEL_GAIN,level));
	maxSP = (int) (maxSP * System.Math.Pow(Constants.SP_LEVEL_GAIN,level));
	seeRange = (byte) (seeRange * System.Math.Pow(Constants.SEE_RANGE_LEVEL_GAIN,level));
	
	actions[0] = actions[0].getLeveledAction((short) level);
	actions[1] = actions[1].getLeveledAction((short) level);

	computeCurrentValues();
	
	// Levelling refills HP and SP to the new current maxima.
	hp = cMaxHP;
	specialPoints = cMaxSP;
}

/// <summary>
/// Set this charakter on the map at the given coord.
/// If it is "blind", then do not enlighten
/// the map.
/// </summary>
/// <param name="map"></param>
/// <param name="coord"></param>
public void place(Map map, Coordinate coord)
{
	position = coord;
	if (!seeThrough)
	{
		seenCoords = Constants.reachTree.getSeenFields(map, position, (byte) cSeeRange);
	}
	else
	{
		seenCoords = Constants.reachTree.getSurroundingFields(map, position, (byte) cSeeRange, false);
	}
	// The effect-adjusted cTeam is used here, as recomputeSeenArea and die use it when unmarking.
	map.setSeen(seenCoords, cTeam);
}

/// <summary>
/// Compute the values of the variables that 
/// combine the base charakter properties with the
/// influences from the temporary effects.
/// </summary>
protected void computeCurrentValues()
{
	cSeeRange = seeRange;
	cTeam = team;
	cBasicArmor = basicArmor;
	cEvasionPoints = evasionPoints;
	
	cMaxHP = maxHP;
	cMaxSP = maxSP;
	cMaxAP = maxAP;
	cTurnDelay = turnDelay;
	cHpRegRate = hpRegRate;
	cSpRegRate = spRegRate;
	
	
	foreach(TemporaryEffect temp in temporaryEffects)
	{
		// Effect changes are added on top of the base values, in list order. A later team-changing
		// effect overrides an earlier one.
		cSeeRange += temp.SeeRangeChange;
		if(temp.ChangeTeam) cTeam = temp.AssimilationTeam;
		cBasicArmor += temp.ArmorChange;
		cEvasionPoints += temp.EvasionPointsChange;
			
		cMaxHP += temp.MaxHpChange;
		cMaxSP += temp.MaxSpChange;
		cMaxAP += temp.MaxApChange;
		cTurnDelay += temp.SpeedChange;
		cHpRegRate += temp.HpRegChange;
		cSpRegRate += temp.SpRegChange;
	}
	//assure a few must-be limits
	if(cSeeRange < 0) cSeeRange = 0;
	if(cBasicArmor < 0) cBasicArmor = 0;
	if(cEvasionPoints < 0) cEvasionPoints = 0;
	if(cMaxHP < 0) cMaxHP = 0;
	// Current HP, SP and AP are clipped down to the new maxima but never raised, so a buff to a
	// maximum does not refill the pool.
	if(hp > cMaxHP) hp = cMaxHP;
	if(cMaxSP < 0) cMaxSP = 0;
	if(specialPoints > cMaxSP) specialPoints = cMaxSP;
	if(cMaxAP < 0) cMaxAP = 0;
	if(actionPoints > cMaxAP) actionPoints = cMaxAP;
	// The turn delay is kept at 1 or more because readyAt divides by it.
	if(cTurnDelay < 1) cTurnDelay = 1;
}

/// <summary>
/// If the target coordinate is a legal target for this charakter,
/// then it will move there and "return" the coordinate at which its
/// movement was interrupted, else
/// it will return an invalid coordinate. 
/// </summary>
/// <param name="game"></param>
/// <param name="map"></param>
/// <param name="target"></param>
/// <returns></returns>
public Coordinate moveTo(Game game, Map map, Coordinate target)
{
	int index;
	bool legal = false;
	for(index = 0;index<legalTargets.Count;index++)
	{
		if((((Coordinate) legalTargets[index]).equals(target)))
		{
			legal = true;
			break;
		}
	}

	if(!legal)
	{
		// (-1,-1) means the target was not legal and nothing moved.
		return new Coordinate(-1,-1);
	}
	else
	{
		state = State.moving;
		
		ArrayList reversedPath = this.getPathTo(target);
		
		// The last element of the reversed path is the current position, so it is left out and the
		// rest is reversed into walking order. This requires getLegalTargets(Map) to have run
		// before this call, so the path tables are current.
		Coordinate[] orderedPath = new Coordinate[reversedPath.Count - 1];
		for(index = 0;index<orderedPath.Length;index++)
		{
			orderedPath[index] = (Coordinate) reversedPath[reversedPath.Count - 2 - index];
		}
		Coordinate interruptCoord = new Coordinate(-1,-1);
		bool interrupt = false;
		Coordinate[] seenEnemies = getAllSeenEnemies(map);

		foreach(Coordinate cur in orderedPath)
		{
			bool validTarget = false;
			for(index = 0;index<legalTargets.Count;index++)
			{
				if((((Coordinate) legalTargets[index]).equals(cur)))
				{
					// Moving sets AP to the remainder recorded for the tile reached, rather than
					// subtracting step costs.
					actionPoints = (int) restAps[index];
					validTarget = true;
					break;
				}
			}
			if(!validTarget)
			{
				System.Console.WriteLine("critical error:  charakter.moveTo: moved to an illegal field!");
			}
			
			Direction walkDir = position.directionTo(cur);
			if(walkDir != Direction.none)
			{
				game.turnCharakterTo(this, walkDir);
			}
			game.iMoveTo(this, cur);
			// The old tile's event is notified only after the unit has been taken off that tile.
			// The new tile's event fires after the unit is placed, and any event on the new tile
			// ends the move there.
			map.setCharakter(position,null);
			if(map.getMapEvent(position) != null) map.getMapEvent(position).steppedOff(map, this);
			map.setCharakter(cur,this);
			if(map.getMapEvent(cur) != null)
			{
				interruptCoord = cur;
				interrupt = true;
				map.getMapEvent(cur).steppedOn(game, map);
			}

			// Position is updated only after the map events, so steppedOff and directionTo still
			// see the tile being left.
			position = cur;
	
			recomputeSeenArea(map);
			Coordinate[] updatedSeenEnemies = getAllSeenEnemies(map);

			for(int i = 0;i<updatedSeenEnemies.Length;i++)
			{
				bool contains = false;
				for(index = 0;index<seenEnemies.Length;index++)
				{
					if(updatedSeenEnemies[i].equals(seenEnemies[index]))
					{
						contains = true;
						break;
					}
				}
				if(contains) continue;

				//if a new enemy appeared, check if it sees me. If so, stop movement (i.e. set interrupt to true)
				//and "return" chosen position(suggestion 21.10.2004).
				if(map.getSeenCount(updatedSeenEnemies[i],cTeam) > 1)
				{
				//do nothing  (i.e. some other enemy is also seen)
				}
				else
				{
					interrupt = true;
					interruptCoord = updatedSeenEnemies[i];
					break;
				}
				
			}
			
			// This is called for every step, including the step that interrupts the move.
			game.iFinishedMyMove(this);
			if(interrupt)
			{
				break;
			}
		}

		state = State.standing;

		return interruptCoord;
	}
}

private Coordinate[] getAllSeenEnemies(Map map)
{
	ArrayList result = new ArrayList();
	foreach(Coordinate cur in seenCoords)
	{
		Charakter temp = map.getCharakterAt(cur);
		if(temp != null && temp.Team != cTeam) result.Add(cur);
	}
	Coordinate[] nu = new Coordinate[result.Count];
	for(int i = 0;i<result.Count;i++)
	{
		nu[i] = (Coordinate) result[i];
	}
	return nu;
}

/// <summary>
/// A charakter is ready, if it is living and the current worldTime 
/// is dividable by its speed, without any rest . 
/// </summary>
/// <param name="worldTime"></param>
/// <returns></returns>
public virtual bool readyAt(uint worldTime)
{
	if(hp < 1) return false;
	// The unit acts on world ticks that are multiples of its current delay. For example, a delay
	// of 5 acts on ticks 0, 5, 10 and so on.
	return worldTime % cTurnDelay == 0;
}

public virtual bool worldTick(uint worldTime)
{
	// The remaining life time is decremented before the check. Charakters built with the default
	// constructor start at 0, so they count as dead after the first tick.
	restLiveTime--;
	if(!isLiving()) return false;
	return readyAt(worldTime);
}

/// <summary>
/// Reduces action points and special points of
/// this charakter according to the given action.
/// If there are not enough, then no reducing is done
/// at all and false is returned(e.g. ap = 100, spc=20, 
/// ap-cost of action = 20, sp-cost=30), else true.
/// </summary>
/// <param name="executed"></param>
/// <returns></returns>
public bool reduceByAction(Action executed)
{
	// Both pools are debited first and restored together if either goes negative, so a failed call
	// leaves both unchanged.
	actionPoints -= executed.getApCost();
	specialPoints -= executed.getSpCost();
	if(actionPoints <0 || specialPoints <0)
	{
		actionPoints += executed.getApCost();
		specialPoints += executed.getSpCost();

		return false;
	}
	return true;
}


/// <summary>
/// Recompute this charakter's seeing- area according to his
/// position in the given map and update the seen fields of the map.
/// </summary>
/// <param name="map"></param>
/// <see cref="Charakter.startRound(Map)"/>
public void recomputeSeenArea(Map map)
{
	ArrayList seenTiles = null;
	if (!seeThrough)
	{
		seenTiles = Constants.reachTree.getSeenFields(map,position,(byte)cSeeRange);
	}
	else
	{
		seenTiles = Constants.reachTree.getSurroundingFields(map,position,(byte)cSeeRange,false);
	}
	// The new area is marked seen before the old one is unmarked, so tiles in both never drop to
	// zero seen count in between.
	map.setSeen(seenTiles,cTeam);
	map.setUnseen(seenCoords,cTeam);
	
	seenCoords = seenTiles;
}

/// <summary>
/// This method returns the start-round- information for this charakter
/// (i.e. things that become active at the beginning of this charakter's turn).
/// The temporary effects are executed, the seen area is recomputed,
/// the charakter regenerates and its action points are reset to the maximum.
/// </summary>
/// <returns></returns>
public virtual StartRoundReporter startRound(Map map)
{
	state = State.standing;

	StartRoundReporter report = new StartRoundReporter();
	report.roundStarter = this;
	//execute all temporary effects
	for(int i = 0;i<temporaryEffects.Count;i++)
	{
		report.temporaryEffexReporter.Add(((TemporaryEffect)temporaryEffects[i]).execute(map));
	}
	recomputeSeenArea(map);
	this.regenerate(report);
	actionPoints = cMaxAP;
	return report;
}

public void giveOrders(Ganglyon.OrderType typ, Coordinate pivotPosition, byte roamMaxRange, byte[] wayPoints)
{
	ganglyon.setOrders(typ,pivotPosition,roamMaxRange,wayPoints);
}



public void die(Map map)
{
	map.setUnseen(seenCoords,cTeam);
	restLiveTime = -1;
	// HP is pushed well below zero and the life time to -1, so both readyAt and isLiving treat the
	// unit as dead.
	hp = -100;
	if(map.getMapEvent(position) != null) map.getMapEvent(position).steppedOff(map, this);
}

/// <summary>
/// Take the given damage and return an estimate of how much
/// was actually reduced from my hp (i.e. if my hp is 10 and
/// i get 20 as damage, then the returned value will be 10).
/// </summary>
/// <param name="damage"></param>
/// <returns></returns>
public int takeDamage(int damage)
{
	// Takes effect before the zero check, so any positive damage shows the hurt picture. The
	// return value is the HP actually lost: with 10 HP and 20 damage, it returns 10.
	if(damage > 0) state = State.gotHurt;
	if(damage <= 0) return 0; 
	hp -= damage;
	if(hp < 0)
	{
		int retVal = hp;
		hp = 0;
		return damage + retVal;
	}
	return damage;
}

/// <summary>
/// Like its hp counterpart.
/// </summary>
/// <param name="damage"></param>
/// <returns></returns>
public int takeSpDamage(int damage)
{
	if(damage > 0) state = State.gotHurt;
	if(damage <= 0) return 0; 
	specialPoints -= damage;
	if(specialPoints < 0)
	{
		int retVal = specialPoints;
		specialPoints = 0;
		return damage + retVal;
	}
	return damage;
}

/// <summary>
/// See takeDamage.
/// </summary>
/// <param name="healAmount"></param>
/// <returns></returns>
public int takeHpHealing(int healAmount)
{
	if(healAmount > 0) state = State.standing;
	hp += healAmount;
	if(hp > cMaxHP)
	{
		// The part of the heal that exceeded the maximum is not reported: with 8 of 10 HP and a
		// heal of 5, it returns 2. A negative amount is applied unclamped.
		int retVal = healAmount - (hp - cMaxHP);
		hp = cMaxHP;
		return retVal;
	}
	else
	{
		return healAmount;
	}
}

public int takeSpHealing(int healAmount)
{
	if(healAmount > 0) state = State.standing;
	specialPoints += healAmount;
	if(specialPoints > cMaxSP)
	{
		int retVal = healAmount - (specialPoints - cMaxSP);
		specialPoints = cMaxSP;
		return retVal;
	}
	else
	{
		return healAmount;
	}
}

public bool isLiving() {return restLiveTime >= 0;}

/// <summary>
/// Compute all legal targets for the given action, without
/// ensuring that there are enough action- and special points.
/// </summary>
/// <param name="map"></param>
/// <param name="actionNumber"></param>
/// <returns></returns>
public ArrayList getLegalTargets(Map map, int actionNumber)
{
	return Constants.reachTree.getReachableFields(map,position,actions[actionNumber]);
}

/// <summary>
/// An array containing the possible targets, if the charakter 
/// had his full ap. Computed by simply setting actions points
/// to their maximum number.
/// </summary>
/// <param name="map"></param>
/// <returns></returns>
public ArrayList[] getPotentialLegalTargets(Map map)
{
	// AP is set to its maximum only temporarily and then restored. The path tables are still
	// overwritten as if the unit had full AP.
	int current = actionPoints;
	actionPoints = cMaxAP;
	ArrayList[] targets = getLegalTargets(map);
	actionPoints = current;
	return targets;
}

/// <summary>
/// All coordinates that the charakter can reach with its move -
/// and action - points. Each coordinate is a target at least for an ordinary-move.
/// Furthermore each charakter is not a target for its action, as the easy getAllTargets-approach
/// might suggest. Instead all other charakters are counted as "NOT reachable".
/// 
/// Do not yet call this message or the method "reduceByAction" before(!) showing the animation of the move!
/// </summary>
/// <returns></returns>
public ArrayList[] getLegalTargets(Map map)
{
	ArrayList[] retVal = new ArrayList[2];
	
	legalTargets.Clear();
	restAps.Clear();
	previousTile.Clear();
	Coordinate cur;
	int i,j,k;

	ArrayList nextTargets = new ArrayList();
	ArrayList previousPos = new ArrayList();
	ArrayList nextTargetsRest = new ArrayList();
	
	ArrayList inProgress = new ArrayList();
	ArrayList inProgressRest = new ArrayList();

	// The start tile is kept at index 0 of legalTargets with previous tile (-1,-1). getPathTo
	// stops on that negative X, and the cleanup loop below starts at 1 so it never removes the
	// unit's own tile.
	inProgress.Add(position);
	inProgressRest.Add(actionPoints);

	legalTargets.Add(position);
	restAps.Add(actionPoints);
	previousTile.Add(new Coordinate(-1,-1));

	bool retry;

	Charakter tempCharak;

	// Breadth-first relaxation: each pass expands every tile in inProgress to its four neighbours,
	// charging the neighbour's trespass cost. A tile re-enters inProgress only when reached with
	// more remaining AP, so the loop ends once no tile improves.
	while(inProgress.Count > 0) //is addressed every time all paths, that may extend past the previous unit, are processed
	{
		nextTargets.Clear();
		previousPos.Clear();
		nextTargetsRest.Clear();
		
		for(i=0;i<inProgress.Count;i++) 
		{
			j = ((Coordinate) inProgress[i]).X;
			k = ((Coordinate) inProgress[i]).Y;
			
			//ensure that we dont move off-map
			if(map.isValidCoordinate(j-1,k))
			{
				nextTargets.Add(new Coordinate(j-1,k));
				previousPos.Add(inProgress[i]);
				nextTargetsRest.Add(((int) inProgressRest[i]) -  map.getTrespassCost(new Coordinate(j-1,k)));
			}
			if(map.isValidCoordinate(j+1,k))
			{
				nextTargets.Add(new Coordinate(j+1,k));
				previousPos.Add(inProgress[i]);
				nextTargetsRest.Add(((int) inProgressRest[i]) -  map.getTrespassCost(new Coordinate(j+1,k)));
			}
			if(map.isValidCoordinate(j,k+1))
			{
				nextTargets.Add(new Coordinate(j,k+1));
				previousPos.Add(inProgress[i]);
				nextTargetsRest.Add(((int) inProgressRest[i]) -  map.getTrespassCost(new Coordinate(j,k+1)));
			}
			if(map.isValidCoordinate(j,k-1))
			{
				nextTargets.Add(new Coordinate(j,k-1));
				previousPos.Add(inProgress[i]);
				nextTargetsRest.Add(((int) inProgressRest[i]) -  map.getTrespassCost(new Coordinate(j,k-1)));
			}
		}
		inProgress.Clear();
		inProgressRest.Clear();

		for(int m=0;m<nextTargets.Count;m++)
		{
			cur = (Coordinate) nextTargets[m];
			//test for correctness;
			j = cur.X;
			k = cur.Y;

			// A negative remainder means the step costs more AP than is left; a remainder of
			// exactly 0 still counts as reachable.
			if((int) nextTargetsRest[m]<0) continue;

			//ensure that we do not step on unseen fields
			if(!map.getSeen(j,k,cTeam)) continue;
			//ensure that we do not step on another charakter
			tempCharak = map.getCharakterAt(cur);
			// Only living units of another team block passage, so paths may run through allies and
			// corpses. Tiles where an ally stands are removed afterwards, because a unit may pass
			// them but not stop there.
			if(tempCharak != null && tempCharak.isLiving() && (tempCharak.Team != Team)) continue;
			//ensure that nothing is on the way
			if(map.getGraphicObject(cur) != null) continue;
	
			retry = false;
			//well, we cold have come here from two ways. In this case,
			//we simply take the rest-ap which has remained longer
			for(k=0;k<legalTargets.Count;k++) 
			{
				if((((Coordinate) legalTargets[k]).equals(cur)))
				{
					retry = true;

					// Keeping the larger remainder means a tile's stored path is always its
					// cheapest known one. Ties keep the first path found.
					if((int) nextTargetsRest[m] > (int) restAps[k])
					{
						restAps[k] = nextTargetsRest[m];
						previousTile[k] = previousPos[m];
			
						//if the new ap is higher than the old, then
						//we must recheck all paths emanating from this one
						inProgress.Add(cur);
						inProgressRest.Add(nextTargetsRest[m]);

					}
					break;  //..and stop continueing this method because 
					//we will have done enough by addressing the ArrayLists inProgress-head..
				}
			}
			if(retry)
			{

				continue;
			}
			else
			{
				//target reachable for first time:

				inProgress.Add(cur);
				inProgressRest.Add(nextTargetsRest[m]);

				legalTargets.Add(cur);
				restAps.Add(nextTargetsRest[m]);
				previousTile.Add(previousPos[m]);
				continue;
			}
			
		}
		
	}
	// Removes tiles held by living units, which by now can only be allies. Any tile whose previous
	// tile was the removed one is relinked to that tile's own predecessor, so getPathTo still
	// walks through the ally. The scan restarts after each removal because RemoveAt shifts the
	// indices.
	bool retry2 = true;//remove occupied (and therefore legally unreachable) fields at the end of paths
	while(retry2)
	{
		retry2 = false;
		for(i = 1;i<legalTargets.Count;i++)
		{
			cur = (Coordinate) legalTargets[i]; 
			tempCharak = map.getCharakterAt(cur);
			if( tempCharak != null && tempCharak.isLiving())
			{
				retry2 = true; //perhaps the reachable tile after cur is also invalid (i.e. still recheck=true)

				for(k=0;k<legalTargets.Count;k++)
				{
					if(((Coordinate) previousTile[k]).equals(cur))
					{
						previousTile[k] = previousTile[i];
					}
				}
				legalTargets.RemoveAt(i);
				restAps.RemoveAt(i);
				previousTile.RemoveAt(i);
				break;
			}
		}
	}
	retVal[0] = legalTargets;
	
	// Per tile, a bit mask of the actions still affordable there: bit 1 is action 0 and bit 2 is
	// action 1. For example, with 5 AP left, an action 0 costing 3 AP and an action 1 costing 6
	// AP, the value is 1.
	ArrayList legalKinds = new ArrayList(legalTargets.Count);
	for(i=0;i<legalTargets.Count;i++)
	{
		byte legalKind = 0;
		// Both actions must be non-null here. Special points are not spent by moving, so only the
		// AP side varies from tile to tile.
		if(specialPoints >= actions[0].getSpCost() && 
			(int) restAps[i] >= actions[0].getApCost()) legalKind++;
		if(specialPoints >= actions[1].getSpCost() && 
			(int) restAps[i] >= actions[1].getApCost()) legalKind += 2;
		legalKinds.Add(legalKind);
	}
	retVal[1] = legalKinds;
	return retVal;
}

public ArrayList getRestAPs()
{
	return restAps;
}

public int getRestAPat(Coordinate coord)
{
	int retVal = -1;
	for(int i = 0;i<legalTargets.Count;i++)
	{
		if(((Coordinate) legalTargets[i]).equals(coord))
		{
			retVal = (int) restAps[i];
			break;
		}
	}
	
	return retVal;
}

public bool canMoveTo(Coordinate target)
{
	bool legal = false;
	for(int i = 0;i<legalTargets.Count;i++)
	{
		if((((Coordinate) legalTargets[i]).equals(target)))
		{
			legal = true;
			break;
		}
	}
	return legal;
}

public bool isValidActionTarget(Map map, Coordinate target, byte actionNumber)
{
	ArrayList targets = Constants.reachTree.getReachableFields(map,position,actions[actionNumber]);
	bool valid = false;
	for(int i = 0;i<targets.Count;i++)
	{
		if(((Coordinate) targets[i]).equals(target))
		{
			valid = true;
			break;
		}
	}
	return valid;
}

/// <summary>
/// Return an coordinate array that contains all fields that make the path to 
/// the given target in order from the end.
/// (should be used directly after getLegalTargets(Map), or the
/// charakter may not know the path anymore.
/// </summary>
/// <param name="target"></param>
/// <returns></returns>
public ArrayList getPathTo(Coordinate target)
{
	ArrayList path = new ArrayList();

	int i;
	Coordinate cur = target;
	// Follows previousTile links back to the start tile's (-1,-1). The result runs from the target
	// back to the start and includes the start. If target is not in legalTargets, nothing changes
	// cur and the loop never ends.
	while(cur.X >= 0)
	{
		for(i = 0;i<legalTargets.Count;i++)
		{
			if(((Coordinate) legalTargets[i]).equals(cur))
			{
				path.Add(cur);
				cur = (Coordinate) previousTile[i];
			}
		}
	}
	return path;
}

protected void regenerate(StartRoundReporter reporter)
{
	// Dead units and units with no AP maximum do not regenerate, which also avoids dividing by
	// zero.
	if(hp < 1 || cMaxAP <=0) return;
	// Regeneration scales with the share of AP left unspent. For example, with 30 of 60 AP left,
	// 100 max HP and a rate of 0.2, the unit gains 10 HP. A negative rate deals damage instead.
	float percentage = (float) actionPoints/ (float) cMaxAP;
	int amount = (int) ((cMaxHP)*(percentage)*cHpRegRate);
	if(amount>0) reporter.regeneratedHP = takeHpHealing(amount);
	else if(amount<0)reporter.regeneratedHP = -takeDamage(-amount);
	amount = (int) ((cMaxSP)*(percentage)*cSpRegRate);
	if(amount>0) reporter.regeneratedSP = takeSpHealing(amount);
	else if(amount<0) reporter.regeneratedSP = -takeSpDamage(-amount);
}

public void addTemporaryEffect(TemporaryEffect nuEffect, Map map)
{
	if(nuEffect == null) return;
	temporaryEffects.Add(nuEffect);
	if(nuEffect.ChangeTeam)
	{
		// Sight is removed under the old team and added under the new one, so the map's per-team
		// seen counts stay balanced across a team change.
		map.setUnseen(seenCoords,cTeam);
		computeCurrentValues();
		map.setSeen(seenCoords,cTeam);
	}
	else
	{
		computeCurrentValues();
	}
}
public void removeTemporaryEffect(TemporaryEffect toDelete, Map map)
{
	temporaryEffects.Remove(toDelete);
	if(toDelete.ChangeTeam)
	{
		map.setUnseen(seenCoords,cTeam);
		computeCurrentValues();
		map.setSeen(seenCoords,cTeam);
	}
	else
	{
		computeCurrentValues();
	}
}

public void removeAllTemporaryEffects(Map map)
{
	if(temporaryEffects.Count < 1) return;
	// Removable effects are collected first, because removeTemporaryEffect edits the list being
	// scanned.
	ArrayList toRemove = new ArrayList(temporaryEffects.Count);
	for(int i = 0;i<temporaryEffects.Count;i++)
	{
		if(((TemporaryEffect)temporaryEffects[i]).Removable) toRemove.Add(temporaryEffects[i]);
	}
	for(int i = 0;i<toRemove.Count;i++)
	{
		removeTemporaryEffect((TemporaryEffect) toRemove[i],map);
	}
}

/// <summary>
/// Checks whether there are enough action and special points
/// left to perform the given action.
/// </summary>
/// <returns></returns>
public bool canPerformAction(int actionNumber)
{
	return actionPoints - actions[actionNumber].getApCost() >=0 
		&& specialPoints - actions[actionNumber].getSpCost() >=0;
}

public void uWereAffectedBy(Charakter charak, uint worldTime)
{
	if(cTeam != charak.Team)
	{
		ganglyon.LastAttacker = charak;
	}
}

public ArrayList getSeenEnemies(Map map)
{
	ArrayList retVal = new ArrayList(4);
	foreach(Coordinate crd in seenCoords)
	{
		Charakter temp = map.getCharakterAt(crd);
		if(temp != null && temp.Team != this.Team)
		{
			retVal.Add(temp);
		}
	}
	return retVal;
}
public ArrayList getSeenAllies(Map map)
{
	ArrayList retVal = new ArrayList(4);
	foreach(Coordinate crd in seenCoords)
	{
		Charakter temp = map.getCharakterAt(crd);
		if(temp != null && temp.Team == this.Team && this != temp)
		{
			retVal.Add(temp);
		}
	}
	return retVal;
}

public void warn(Coordinate nuWarning)
{
	// An X of -1 marks that no warning is stored yet. Otherwise, only a warning closer than the
	// stored one replaces it.
	if(ganglyon.WarningPosition.X == -1 || position.distanceTo(nuWarning) < position.distanceTo(ganglyon.WarningPosition))
	{
		ganglyon.WarningPosition = nuWarning;
	}
}
#endregion

}
}
