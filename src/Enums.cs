/*
 * Defines the enumerations shared by the game: keys for skin fonts, colours and images, plus
 * combat, item, direction and particle categories. Several use byte or sbyte as their underlying
 * type, which keeps the stored values small.
 */
using PoRoBa.gapiControls;

namespace PoRoBa
{
    public enum enmSkinFont
    {
        smallFont, mediumFont, bigFont, menuFont
    }

    public enum enmSkinColor
    {
        skinTextColor, menuBackColor, menuTextColor, menuSelectedColor
    }

    /// <summary>
    /// Members get consecutive values from zero in declaration order, so inserting one in the
    /// middle shifts the value of every later member.
    /// </summary>
    public enum enmSkinImage
    {
        Background, snook,
        btnMenu, btnMove, btnAct1, btnAct2, btnEndTurn, //buttons
        btnMovePressed, btnAct1Pressed, btnAct2Pressed, btnEndTurnPressed,
        btnMini, btnMiniPressed,
        glowMove, glowAct1, glowAct2, glowBoth,
        glowPossibleTargets, glowHitZone, glowPath,
        cursorActiveCharakter, cursorSelection,
        menuBackGround,
        menuBigButton, menuBigButtonPressed,
        menuArrowRight, menuArrowRightPressed,
        menuArrowLeft, menuArrowLeftPressed,
        menuArrowDown, menuArrowDownPressed,
        menuTabCharakters,
        menuTabActions,
        menuTabItems, menuTabAbilities, menuTabTalents,
        menuHelmet, menuWeapon, menuShield, menuArmor,
        menuPlus, menuPlusPressed,
        menuPromote, menuScrollUp, menuScrollUpPressed,
        menuScrollDown, menuScrollDownPressed, menuSlider, menuSliderPressed
    }

    public enum enmActionTypes : byte
    {
        blunt, sharp, elemental, magic
    }

    /// <summary>
    /// Values run from 0 for noDefence up to 4 for immune, so numeric comparisons follow the
    /// declared order.
    /// </summary>
    public enum Resistency : byte
    {
        noDefence, weak, normal, strong, immune
    }

    public enum HitType : byte
    {
        MISSED, NO_TEAMMATES, NO_ENEMIES, NORMAL_HIT, CRITICAL_HIT
    }

    public enum ItemEffect : byte
    {
        range, attackPoints, duration, criticalHitChange,
        bluntDamageChange, sharpDamageChange, elementalDamageChange, magicDamageChange, 
        hpHealChange, spHealChange,
        maxHPChange, armorChange, evasionChange, maxSPChange, maxAPChange, speedChange,
        seeRange, hpRegChange, spRegChange,
        bluntDefChange, sharpDefChange, elementalDefChange, magicDefChange
    }

    public enum HeroItemType : byte
    {
        armor, shield, weapon, helmet
    }
    /// <summary>
    /// Signed so that none can be -1; the four real directions then count clockwise from up as 0 to
    /// left as 3.
    /// </summary>
    public enum Direction : sbyte
    {
        none = -1, up, right, down, left
    }

    public enum ParticleEffectType : byte
    {
        linear, round, random
    }
}
