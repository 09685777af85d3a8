/*
 * Precomputes Animator parameter hashes once, so other scripts can set triggers, bools and floats
 * by int instead of by name. Awake registers the component as the static Instance and fills every
 * hash, and OnDestroy clears Instance. Callers such as GunnerSkills read HashIDs.Instance, which
 * is null before this Awake runs and after the component is destroyed.
 */
using UnityEngine;

public class HashIDs : MonoBehaviour {

    #region Variables
    public int _speed;
    public int _attack;
    public int _attack2;
    public int _endAttack;
    public int _dead;
    public int _LastHitD;
    public int heavyStrike;
    public int whirlwind;
    public int knock;
    public int bash;
    public int lastHit;
    public int rage;
    public int smash;
    public int blasterHit;
    public int grapple;
    public int grappleR;
    public int leap;
    public int chainHitStar;
    public int chainHitEnd;
    public int sniperShoot;
    public int sKnockG;
    public int sKnockC;
    public int stun;
    public int stunE;
    public int endSkill;
    public int feedbackMSM;
    public int timeHologram;
    public int playFB;
    public int saltoLeap;
    int attackRange;
    public int disconnect;
    int[] healFeedback;
    int conquert;
    int aerealAttack;
    int endBattle;
    int showPopUP;
    int attackPose;

    public int defeat;
    /// <summary>
    /// Backing field for Instance; each Awake overwrites it, so if several HashIDs exist the last
    /// one awakened wins.
    /// </summary>
    static HashIDs instance;

    /// <summary>
    /// Nineteen skill hashes, filled in Awake so that index i holds the hash of "Skill " + (i + 1).
    /// </summary>
    int[] skill = new int[19];

    #endregion

    #region Properties
    public int AerealShotdAttack
    {
        get
        {
            return aerealAttack;
        }
    }
    /// <summary>
    /// Returns the array itself, not a copy, so a caller writing into it changes the hashes every
    /// other caller sees.
    /// </summary>
    public int[] skillHash
    {
        get
        {
            return skill;
        }
    }

    public int[] HealFeedback
    {
        get
        {
            return healFeedback;
        }
    }

    public int attackRangeHash
    {
        get
        {
            return attackRange;
        }
    }

    /// <summary>
    /// Both are set in Awake; their internal setters let only code in this assembly change them.
    /// </summary>
    public int Flying { get; internal set; }
    public int SniperPosition { get; internal set; }
    public static HashIDs Instance
    {
        get
        {
            return instance;
        }
    }

    public int Conquer
    {
        get
        {
            return conquert;
        }
    }

    public int ShowPopUP
    {
        get
        {
            return showPopUP;
        }
    }

    public int EndBattle
    {
        get
        {
            return endBattle;
        }
    }

    public int AttackPose
    {
        get
        {
            return attackPose;
        }
    }

    #endregion

    #region PrivateMethod

    void Awake()
    {
        instance = this;

        attackRange = Animator.StringToHash("Attack Range");
        _speed = Animator.StringToHash("Speed");
        _attack = Animator.StringToHash("Basic Attack");
        _attack2 = Animator.StringToHash("Attack2");
        _endAttack = Animator.StringToHash("End Basic Attack");
        _dead = Animator.StringToHash("Dead");
        defeat = Animator.StringToHash("Defeat");
        _LastHitD = Animator.StringToHash("Last hit Recivir");
        heavyStrike = Animator.StringToHash("Heavy Strike");
        whirlwind = Animator.StringToHash("Whirlwind");
        knock = Animator.StringToHash("Knock");
        bash = Animator.StringToHash("Bash");
        lastHit = Animator.StringToHash("Last hit");
        rage = Animator.StringToHash("Rage");
        chainHitStar = Animator.StringToHash("Chain Hit Star");
        chainHitEnd = Animator.StringToHash("Chain Hit End");
        blasterHit = Animator.StringToHash("Disintegrating Blows");
        smash = Animator.StringToHash("Smash");
        grapple = Animator.StringToHash("Grapple");
        grappleR = Animator.StringToHash("Grapple Recibir");
        leap = Animator.StringToHash("Leap");
        sKnockG = Animator.StringToHash("Knock recivir");
        sKnockC = Animator.StringToHash("Knock Suelo");
        stun = Animator.StringToHash("Stun");
        stunE = Animator.StringToHash("Stun End");
        endSkill = Animator.StringToHash("EndSkill");
        timeHologram = Animator.StringToHash("TimeHologram");
        saltoLeap = Animator.StringToHash("CurveLeap2");
        feedbackMSM = Animator.StringToHash("Show FB msm");
        disconnect = Animator.StringToHash("Disconnect");
        conquert = Animator.StringToHash("Conquer");
        endBattle = Animator.StringToHash("EndBattle");
        showPopUP = Animator.StringToHash("ShowPopUp");
        playFB = Animator.StringToHash("Play");
        attackPose = Animator.StringToHash("Attack Pose");
        Flying = Animator.StringToHash("Flying");

        SniperPosition = Animator.StringToHash("Sniper Position");
        aerealAttack = Animator.StringToHash("AerealShotdAttack");

        // Three heal feedback hashes, Feed1 to Feed3 at indexes 0 to 2 through HealFeedback; the
        // array stays null until Awake runs.
        healFeedback = new int[3];
        healFeedback[0] = Animator.StringToHash("Feed1");
        healFeedback[1] = Animator.StringToHash("Feed2");
        healFeedback[2] = Animator.StringToHash("Feed3");
        sniperShoot = Animator.StringToHash("Sniper Shoot");

        // With i running from 0 to 18 the names go from "Skill 1" to "Skill 19", so skill[9] is
        // the hash of "Skill 10".
        for (int i = 0; i < 19; i++)
        {
            skill[i] = Animator.StringToHash("Skill " + (i + 1));
        }
    }


    void OnDestroy()
    {
        // Clearing the static reference stops Instance from pointing at a destroyed component.
        instance = null;
    }

    #endregion
}
