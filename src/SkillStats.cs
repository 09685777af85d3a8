/*
 * Builds the multi-line, localized text that shows one skill's numbers for the current avatar,
 * such as damage, range, duration and cooldown. getStringStats clears the shared _stats field and
 * picks a per-class dispatcher from the AvatarType. That dispatcher picks an active or passive
 * builder from skillType 1 or 2, and the builder assigns _stats from the skill id before the entry
 * point returns the field. Figures are either constants or are derived at call time from
 * UserManager.Instance's CurrentAvatar, and some Gunner cases use the user's own Level. Values
 * pass through Mathf or Math rounding and are joined with labels from MLManager.GetString. Any
 * unmatched class, type or id leaves the result empty, and GetPercentage turns a derived value
 * into a percent change over a base stat.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Bravavia;

/// <summary>
/// The only state kept between calls is the cached UserManager reference. _stats is scratch space
/// that each getStringStats call resets and refills, so overlapping calls on one instance would
/// write to the same field.
/// </summary>
public class SkillStats
{
    /// <summary>
    /// Output buffer that the builder methods write and getStringStats reads back. Each case
    /// assigns the whole string rather than appending, so the last assignment made in a case is
    /// what gets returned.
    /// </summary>
    string _stats;
    /// <summary>
    /// CurrentAvatar is read through this reference on every call, so the text reflects whichever
    /// avatar is current at that moment, not the one current when the object was built.
    /// </summary>
    UserManager user;
    public SkillStats()
    {
        // Captured once at construction and dereferenced by every builder, so UserManager.Instance
        // has to be set up before a SkillStats is created.
        user = UserManager.Instance;
    }
    /// <summary>
    /// Returns the stats text for one skill, or an empty string when the class, the skillType (1
    /// routes to an active builder, 2 to a passive one) or the id has no case. Example: (Striker,
    /// 1, 1) goes through SkillTypeToStriker to case 1 of ActiveToStriker.
    /// </summary>
    public string getStringStats(AvatarType avatarType, int skillType, int skillId)
    {
        // The reset is needed because _stats lives on the instance. Without it, an unmatched id
        // would return the text left by the previous call.
        _stats = string.Empty;

        switch (avatarType)
        {
            case AvatarType.Striker:
                SkillTypeToStriker(skillType, skillId);
                break;
            case AvatarType.Fixer:
                SkillTypeToFixer(skillType, skillId);
                Debug.Log("FIXER SKILL STATS");
                break;
            case AvatarType.Gunner:
                SkillTypeToGunner(skillType, skillId);
                break;
            // Guardian and Tactic have no builders, so they fall through and the method returns
            // the empty string set above.
            case AvatarType.Guardian:
                break;
            case AvatarType.Tactic:
                break;
            default:
                break;
        }
        return _stats;
    }
    /// <summary>
    /// Maps skillType 1 to the Striker active builder and 2 to the passive one. Any other value
    /// leaves _stats empty.
    /// </summary>
    private void SkillTypeToStriker(int skillType, int skillId)
    {
        switch (skillType)
        {
            case 1:
                ActiveToStriker(skillId);
                break;
            case 2:
                PasiveToStriker(skillId);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Uses the same 1/2 routing as the Striker dispatcher. The log calls in each branch do not
    /// affect the returned text.
    /// </summary>
    private void SkillTypeToFixer(int skillType, int skillId)
    {
        switch (skillType)
        {
            case 1:
                ActiveToFixer(skillId);
                Debug.Log("FIXER SKILL STATS ACTIVE");
                break;
            case 2:
                PasiveToFixer(skillId);
                Debug.Log("FIXER SKILL STATS PASIVE");
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Uses the same routing for Gunner. Active and passive Gunner ids overlap (41 to 44 exist in
    /// both), so only skillType tells them apart.
    /// </summary>
    private void SkillTypeToGunner(int skillType, int skillId)
    {
        switch (skillType)
        {
            case 1:
                ActiveToGunner(skillId);
                break;
            case 2:
                PasiveToGunner(skillId);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Builds text for Striker active ids 1 to 11. Most cases multiply the avatar's Damage by 3 and
    /// a per-skill factor, then floor the result. Each case ends with a Cooldown line taken from
    /// the ability in CurrentAvatar.Abilities whose Id equals skillId.
    /// </summary>
    private void ActiveToStriker(int skillId)
    {
        // Read once and reused by the Damage-based cases. Cases 4 and 8 read CurrentAvatar fields
        // directly instead.
        float damageAvatar = user.CurrentAvatar.Damage;

        switch (skillId)
        {
            case 1:
                // Example: Damage 40 gives 120, shown as 120 hp after flooring.
                float damageSkill1 = 3 * damageAvatar;
                // The cooldown lookup expects an ability whose Id equals skillId. When none
                // matches, FirstOrDefault yields the element type's default, and .Cooldown is then
                // read from that default.
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill1) + " hp" +
                    "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 2:
                // 3 × Damage × 0.75, so Damage 40 gives 90. Cases 3, 5 and 6 show the same damage
                // figure and differ only in their distance line.
                float damageSkill2 = 3 * damageAvatar * 0.75f;
                // The full Range is shown here under the Radius label, floored.
                float distSkill2 = user.CurrentAvatar.Range;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill2) + " hp" +
                        "\n" + MLManager.GetString("Radius") + ": " + Mathf.Floor(distSkill2) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 3:
                float damageSkill3 = 3 * damageAvatar * 0.75f;
                // Range × 1.5, floored: Range 10 gives 15.
                float distSkill3 = user.CurrentAvatar.Range * 1.5f;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill3) + " hp" +
                        "\n" + MLManager.GetString("Distance") + ": " + Mathf.Floor(distSkill3) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 4:
                // The critical multiplier grows by 0.01 per level, so Level 20 gives 1.7. The same
                // value also divides Endurance and AI below, so higher levels shrink those two
                // derived figures.
                float percentage = 1.5f + (user.CurrentAvatar.Level * 0.01f);
                float damageSkill4 = user.CurrentAvatar.Strenght * percentage;
                float penetration = user.CurrentAvatar.Endurance / percentage;
                float agility = user.CurrentAvatar.AI / percentage;
                // Half of Strenght, which GetPercentage compares against Damage. Strenght 60 with
                // Damage 20 gives 30 × 100 / 20 − 100 = 50 %.
                float damageSkill4increase = (user.CurrentAvatar.Strenght) / 2f;
                // The health figure is Endurance / percentage × 15. With Endurance 34 at Level 20
                // (1.7) this is 20 × 15 = 300, which GetPercentage then compares with Health.
                // Shields use AI the same way against MaxShield.
                float healthSkill5 = penetration * 15;
                float shieldsSkill5 = agility * 15;
                // Duration grows by 0.1 s per level: Level 20 gives 7. It is printed without
                // rounding, so other levels can show several decimals.
                float durationSkill4 = 5 + (user.CurrentAvatar.Level * 0.1f);
                float cooldownSkill4 = user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown;

                // The text mixes localized labels with the literal words Shields, Duration and
                // Cooldown. The multiplier and duration are concatenated unrounded.
                _stats = MLManager.GetString("Damage") + ": " + GetPercentage(user.CurrentAvatar.Damage, damageSkill4increase) + " %" +
                        "\n" + MLManager.GetString("Critical Multiplier") + ": " + percentage +
                        "\n" + MLManager.GetString("Health") + ": " + GetPercentage(user.CurrentAvatar.Health, healthSkill5) + " %" +
                        "\n" + "Shields" + ": " + GetPercentage(user.CurrentAvatar.MaxShield, shieldsSkill5) + " %" +
                        "\n" + "Duration" + ": " + durationSkill4 + " " + MLManager.GetString("sec") +
                        "\n" + "Cooldown" + ": " + cooldownSkill4 + " " + MLManager.GetString("sec");
                break;
            case 5:
                float damageSkill5 = 3 * damageAvatar * 0.75f;
                float distSkill5 = user.CurrentAvatar.Range;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill5) + " hp" +
                        "\n" + MLManager.GetString("Distance") + ": " + Mathf.Floor(distSkill5) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 6:
                float damageSkill6 = 3 * damageAvatar * 0.75f;
                float radiusExploSkill6 = user.CurrentAvatar.Range * 1.5f;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill6) + " hp" +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Round(radiusExploSkill6) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 7:
                // Enemy count is 2 plus one step every 10 levels, and the stun time is one less
                // than the count. Level 20 gives 4 enemies and a 3 s stun.
                float cantidadPersonas = 2 + user.CurrentAvatar.Level / 10;
                // Half-strength version of the 3 × Damage base: Damage 40 gives 60.
                float damageSkill7 = 3 * damageAvatar * 0.50f;
                float stun = cantidadPersonas - 1;

                _stats = MLManager.GetString("Enemies") + ": " + Mathf.Floor(cantidadPersonas) +
                        "\n" + MLManager.GetString("First Hit Damage") + ": " + Mathf.Floor(damageSkill7) + " hp" +
                        "\n" + MLManager.GetString("Stun") + ": " + stun + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 8:
                // The flat Damage line here is the avatar's Strenght, floored, not a multiple of
                // Damage.
                float damageSkill8 = user.CurrentAvatar.Strenght;
                // Duration is 5.4 + Level/10, so Level 20 gives 7.4 s. The per-second figure
                // spreads 3 × Damage × 0.75 over that duration: Damage 40 gives 90 / 7.4 ≈ 12.16,
                // floored to 12. The duration is printed unrounded, with the current culture's
                // float text form.
                float duracionSkill8 = 5.4f + (user.CurrentAvatar.Level / 10f);
                float _damagePerSecond = 3f * user.CurrentAvatar.Damage * 0.75f / duracionSkill8;

                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill8) + " hp" +
                        "\n" + MLManager.GetString("Damage per second") + ": " + Mathf.Floor(_damagePerSecond) + " hp" +
                        "\n" + MLManager.GetString("Duration") + ": " + duracionSkill8 + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 9:
                // The strongest multiplier in this builder, 3 × Damage × 1.25: Damage 40 gives
                // 150.
                float damageSkill9 = 3 * damageAvatar * 1.25f;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill9) + " hp" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 10:
                // Stun time is 0.975 + Level/40 and is floored for display. Level 40 gives 1.975,
                // which is shown as 1.
                float durationSkill7 = 0.975f + (user.CurrentAvatar.Level / 40f);
                float distSkill7 = user.CurrentAvatar.Range;
                _stats = MLManager.GetString("Stun") + ": " + Mathf.Floor(durationSkill7) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Distance") + ": " + Mathf.Floor(distSkill7) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 11:
                // 9.9 + Level/10, floored for display: Level 20 gives 11.9, shown as 11. The
                // distance line is the full Range.
                float damageSkill10 = 9.9f + (user.CurrentAvatar.Level / 10f);
                float distSkill10 = user.CurrentAvatar.Range;
                _stats = MLManager.GetString("Enemy Life and Shields") + ": " + Mathf.Floor(damageSkill10) + " hp" +
                        "\n" + MLManager.GetString("Distance") + ": " + Mathf.Floor(distSkill10) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Builds text for Striker passive ids 1 to 5. These cases use System.Math.Round on the float
    /// values rather than Mathf, and only case 3 carries a cooldown line.
    /// </summary>
    private void PasiveToStriker(int skillId)
    {
        switch (skillId)
        {
            case 1:
                // 10 + Level/10, passed through Math.Round, which sends .5 to the nearest even
                // number: Level 25 gives 12.5, shown as 12.
                float damageSkill6 = 10 + user.CurrentAvatar.Level / 10f;
                _stats = MLManager.GetString("Health below to Activate") + ": " + Math.Round(damageSkill6) + " %";
                break;
            case 2:
                float damageSkill1 = user.CurrentAvatar.Penetration;
                // The augmented chance is Penetration × (1.5 + 0.004 per level). Penetration 10 at
                // Level 50 gives 10 × 1.7 = 17, and both lines keep two decimals.
                float damageSkill1increase = damageSkill1 * (1.5f + (user.CurrentAvatar.Level * 0.004f));
                _stats = MLManager.GetString("Critical Hit Chance") + ": " + Math.Round(damageSkill1,2) + " %" +
                        "\n" + MLManager.GetString("Augmented Critical") + ": " + Math.Round(damageSkill1increase,2) + " %";
                break;
            case 3:
                // Uses the same level-based multiplier as active case 4, but adds Strenght,
                // Endurance and AI lines, each compared with its own base by GetPercentage. The
                // base cancels out apart from float rounding, so at Level 20 these lines show
                // roughly +70 % for Strenght and −42 % for Endurance and AI once floored. Here the
                // multiplier is rounded to two decimals.
                float percentage = 1.5f + (user.CurrentAvatar.Level * 0.01f);
                float damage = user.CurrentAvatar.Strenght * percentage;
                float penetration = user.CurrentAvatar.Endurance / percentage;
                float agility = user.CurrentAvatar.AI / percentage;
                float damageSkill4increase = (user.CurrentAvatar.Strenght) / 2f;
                float healthSkill5 = penetration * 15;
                float shieldsSkill5 = agility * 15;
                float durationSkill4 = 5 + (user.CurrentAvatar.Level * 0.1f);
                float cooldownSkill4 = user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown;

                _stats = MLManager.GetString("Strenght") + ": " + GetPercentage(user.CurrentAvatar.Strenght, damage) + " %" +
                        "\n" + MLManager.GetString("Endurance") + ": " + GetPercentage(user.CurrentAvatar.Endurance, penetration) + " %" +
                        "\n" + MLManager.GetString("AI") + ": " + GetPercentage(user.CurrentAvatar.AI, agility) + " %" +
                        "\n" + MLManager.GetString("Damage") + ": " + GetPercentage(user.CurrentAvatar.Damage, damageSkill4increase) + " %" +
                        "\n" + MLManager.GetString("Critical Multiplier") + ": " + Math.Round(percentage, 2) +
                        "\n" + MLManager.GetString("Health") + ": " + GetPercentage(user.CurrentAvatar.Health, healthSkill5) + " %" +
                        "\n" + "Shields" + ": " + GetPercentage(user.CurrentAvatar.MaxShield, shieldsSkill5) + " %" +
                        "\n" + "Duration" + ": " + durationSkill4 + " " + MLManager.GetString("sec") +
                        "\n" + "Cooldown" + ": " + cooldownSkill4 + " " + MLManager.GetString("sec");
                break;
            case 4:
                // 15 + Level × 2 / 10. Because multi is a float the division is fractional, and
                // Level 25 gives 20.
                float multi = 2;
                float damageSkill7 = 15+(user.CurrentAvatar.Level * multi / 10);
                _stats = MLManager.GetString("Augmented Damage and Physical Defense") + ": " + Math.Round(damageSkill7) + " %";
                break;
            case 5:
                float reduccionResistencia = 10 + user.CurrentAvatar.Level / 10f;
                // A third of Range, kept to two decimals by Math.Round: Range 9 gives 3.
                float distSkill6 = user.CurrentAvatar.Range / 3;

                // The figure shown is the flat 10 + Level/10 reduction value.
                _stats = MLManager.GetString("Reduced Endurance") + ": " + Math.Round(reduccionResistencia) + " %" +
                        "\n" + MLManager.GetString("Area") + ": " + Math.Round(distSkill6, 2) + " mts";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Builds text for Fixer active ids 21 to 38. Cases 24, 26, 27, 32, 33, 35, 36 and 38 multiply
    /// the stored Cooldown by 2, 3 or 4 before showing it, so the shown cooldown differs from the
    /// ability record. Cases 30, 31 and 34 show no cooldown at all.
    /// </summary>
    private void ActiveToFixer(int skillId)
    {
        Debug.Log("ACTIVETOFIXER");
        switch (skillId)
        {
            case 21:
                // Damage and the health restored per hit both equal the avatar's Damage, rounded.
                float damageSkill1 = user.CurrentAvatar.Damage;
                float healthSkill1 = user.CurrentAvatar.Damage;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Round(damageSkill1) + " hp" +
                        "\n" + MLManager.GetString("Health Restored per hit") + ": " + Mathf.Round(healthSkill1) + " hp" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 22:
                Debug.Log("HEAL HEAL HEAL");
                // The heal is 5 × Damage, so Damage 40 gives 200. The Heal: key carries its own
                // colon, so no ": " is appended after it.
                float _healSkill1 = 5 * user.CurrentAvatar.Damage;
                float distSkill1 = user.CurrentAvatar.Range;
                _stats = MLManager.GetString("Heal:") + Mathf.Round(_healSkill1) + " hp" +
                        "\n" + MLManager.GetString("Distance") + ": " + Mathf.Round(distSkill1) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 23:
                // 5 × Damage / 2, so Damage 40 gives 100. The area is half the Range and the
                // distance is the full Range.
                float _healSkill2 = 5 * user.CurrentAvatar.Damage/2;
                float distSkill2Area = (user.CurrentAvatar.Range / 2);
                float distSkill2 = user.CurrentAvatar.Range;
                _stats = MLManager.GetString("Heal:") + Mathf.Round(_healSkill2) + " hp" +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Round(distSkill2Area) + " mts" +
                    "\n" + MLManager.GetString("Distance") + ": " + Mathf.Round(distSkill2) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 24:
                // Damage and heal are both 5 × Damage. The cooldown shown is four times the stored
                // value.
                float damageSkill3 = 5 * user.CurrentAvatar.Damage;
                float healthSkill3 = 5 * user.CurrentAvatar.Damage;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Round(damageSkill3) + " hp" +
                        "\n" + MLManager.GetString("Heal:") + Mathf.Round(healthSkill3) + " hp" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 4 + " " + MLManager.GetString("sec");
                break;
            case 25:
                _stats = "";
                float duracion = 5;

                // Healing per second spreads 5 × Damage over the fixed 5 s and then adds 20 %:
                // Damage 40 gives 40 × 1.2 = 48.
                float damageHits = 5 * user.CurrentAvatar.Damage/ duracion;
                float _damagePerSecond = damageHits * 1.2f;
                _stats = MLManager.GetString("Healing per second") + ": " + Mathf.Floor(_damagePerSecond) + " hp" +
                        "\n" + MLManager.GetString("Duration") + ": " + Mathf.Round(duracion) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 26:
                _stats = "";
                float duracion26 = 5;
                // The speed bonus is 40 + Level/5, rounded: Level 20 gives 44 %. The shown
                // cooldown is twice the stored value.
                float _speed = 40 + (user.CurrentAvatar.Level / 5);
                _stats = MLManager.GetString("Duration") + ": " + Mathf.Round(duracion26) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Speed") + ": " + Mathf.Round(_speed) + " %" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 2 + " " + MLManager.GetString("sec");
                break;
            case 27:
                float distSkill4 = user.CurrentAvatar.Range;
                float duracion27= 4;
                // Three times the stored cooldown, then rounded for display.
                float _cooldown27 = user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 3;
                _stats = MLManager.GetString("Distance") + ": " + Mathf.Round(distSkill4) + " mts" +
                        "\n" + MLManager.GetString("Duration") + ": " + Mathf.Round(duracion27) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Cooldown") + ": " + Mathf.Round(_cooldown27) + " " + MLManager.GetString("sec");
                break;
            case 28:
                float duracion28 = 5;
                _stats = MLManager.GetString("Duration") + ": " + Mathf.Round(duracion28) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 29:
                // A third of MaxHealth: 300 gives 100.
                float _healSkill6 = user.CurrentAvatar.MaxHealth / 3f;
                _stats = MLManager.GetString("Heal:") + Mathf.Round(_healSkill6) + " hp" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 30:
                // Both lines use 30 + Level, so Level 20 shows 50 % on each.
                float _HealthSkill1 = 30 + user.CurrentAvatar.Level;
                float _ShieldsSkill1 = 30 + user.CurrentAvatar.Level;
                _stats = MLManager.GetString("Shields") + ": " + Mathf.Round(_HealthSkill1) + " %" +
                    "\n" + MLManager.GetString("Health") + ": " + Mathf.Round(_ShieldsSkill1) + " %";
                break;
            case 31:
                float distSkill5 = user.CurrentAvatar.Range;
                float radiusVirusPlantSkill5 = user.CurrentAvatar.Range / 2;
                // 7 + Level/5 seconds, rounded: Level 20 gives 11. The area is half the Range.
                float _durationSkill5 = 7 + (user.CurrentAvatar.Level / 5);
                _stats = MLManager.GetString("Distance") + ": " + Mathf.Round(distSkill5) + " mts" +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Round(radiusVirusPlantSkill5) + " mts" +
                        "\n" + MLManager.GetString("Duration") + ": " + Mathf.Round(_durationSkill5) + " " + MLManager.GetString("sec");
                break;
            case 32:
                float duracion32 = 5;
                float _cooldown32 = user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 2;
                _stats = MLManager.GetString("Duration") + ": " + Mathf.Round(duracion32) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Cooldown") + ": " + Mathf.Round(_cooldown32) + " " + MLManager.GetString("sec");
                break;
            case 33:
                float _distSkill9 = user.CurrentAvatar.Range;
                float _radiusVirusPlantSkill9 = user.CurrentAvatar.Range / 2;
                // Twice the stored cooldown, rounded. The distance and area lines use the full
                // Range and half of it.
                float _cooldown33 = user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 2;
                _stats = MLManager.GetString("Distance") + Mathf.Round(_distSkill9) + " %" +
                        "\n" + MLManager.GetString("Area") + Mathf.Round(_radiusVirusPlantSkill9) + " %" +
                        "\n" + MLManager.GetString("Cooldown") + Mathf.Round(_cooldown33) + " " + MLManager.GetString("sec");
                break;
            case 34:
                float damageSkill9 = user.CurrentAvatar.Range / 2;
                // This value fills the Duration line: 10 + 0.1 s per level, rounded, so Level 20
                // gives 12. The area is half the Range, floored.
                float cooldownSkill9 = 10+(user.CurrentAvatar.Level*.1f);
                _stats = MLManager.GetString("Area") + ": " + Mathf.Floor(damageSkill9) + " mts" +
                        "\n" + MLManager.GetString("Duration") + ": " + Mathf.Round(cooldownSkill9) + " " + MLManager.GetString("sec");
                break;
            case 35:
                // 5.45 + 0.1 s per level, rounded: Level 20 gives 7.45, shown as 7. The shown
                // cooldown is three times the stored value.
                float durationSkill10 = 5.45f + (user.CurrentAvatar.Level*.1f);
                float distSkill10 = user.CurrentAvatar.Range;
                float cooldownSkill10 = user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 3;
                _stats = MLManager.GetString("Duration") + ": " + Mathf.Round(durationSkill10) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Distance") + ": " + Mathf.Round(distSkill10) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + Mathf.Round(cooldownSkill10) + " " + MLManager.GetString("sec");
                break;
            case 36:
                // 50 + Level/2 feeds one line whose label joins two localized strings with "/":
                // Level 20 gives 60 %. The shown cooldown is four times the stored value.
                float porcentajeSkill11 = 50 + user.CurrentAvatar.Level / 2;
                float cooldownSkill11 = user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 4;
                _stats = MLManager.GetString("Health") + "/" + MLManager.GetString("Shields") + ": " + Mathf.Round(porcentajeSkill11) + " %" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + Mathf.Round(cooldownSkill11) + " " + MLManager.GetString("sec");
                break;
            case 37:
                // 1.5 + Level/100, passed through Mathf.Round: Level 50 shows 2.
                float porcentajeSkill12 = 1.5f + user.CurrentAvatar.Level / 100;
                float distSkill12 = user.CurrentAvatar.Range / 2;
                _stats = MLManager.GetString("Increase") + ": " + Mathf.Round(porcentajeSkill12) + " %" +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Floor(distSkill12) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 38:
                float _durationSkill12 = 7;
                // Three times the stored cooldown, turned into text by concatenating an empty
                // string, so it prints without rounding.
                string _cooldownSkill12 = user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 3 + "";
                _stats = MLManager.GetString("Duration") + ": " + Mathf.Round(_durationSkill12) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Cooldown") + ": " + _cooldownSkill12 + " " + MLManager.GetString("sec");
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Builds text for Fixer passive ids 21 to 24. These ids are also used by the active builder,
    /// so the skillType routing is what separates them.
    /// </summary>
    private void PasiveToFixer(int skillId)
    {
        switch (skillId)
        {
            case 21:
                // 2 + Level/50, rounded: Level 50 gives 3.
                float damageSkill2 = 2 + user.CurrentAvatar.Level / 50;
                _stats = MLManager.GetString("Multiplier") + ": " + Mathf.Round(damageSkill2);
                break;
            case 22:
                // var takes the type of 5 × Damage / 24, so Damage 48 gives 10. The area is three
                // quarters of Range, and the text ends with a trailing newline.
                var healingSkill3 = 5 * user.CurrentAvatar.Damage / 24;
                float perSecondSkill3 = user.CurrentAvatar.Range * .75f;
                _stats = MLManager.GetString("Healing per second") + ": " + Mathf.Floor(healingSkill3) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Round(perSecondSkill3) + " mts\n";
                break;
            case 23:
                // The reduction grows in the same per-tenth-level steps used elsewhere.
                float reduccionAttackSkill4 = 10 + user.CurrentAvatar.Level / 10f;
                // A third of Range, floored: Range 9 gives 3.
                float distSkill4 = user.CurrentAvatar.Range / 3;

                _stats = MLManager.GetString("Reduced Strenght") + ": " + Mathf.Round(reduccionAttackSkill4) + " %" +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Floor(distSkill4) + " mts";
                break;
            case 24:
                // 30 + Level/10, rounded: Level 20 gives 32 %.
                float reduccionPendientSkill6 = 30 + user.CurrentAvatar.Level / 10;
                _stats = MLManager.GetString("Reduction") + ": " + Mathf.Round(reduccionPendientSkill6) + " %";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Builds text for Gunner active ids 41 to 56. Cases 50, 51, 52, 54 and 55 show twice the
    /// stored cooldown, and the others show it as stored.
    /// </summary>
    private void ActiveToGunner(int skillId)
    {
        float damageAvatar = user.CurrentAvatar.Damage;

        switch (skillId)
        {
            case 41:
                _stats = "";
                float duracion = 5;
                // The speed bonus is 90 + Level/2 percent, applied to Speed, so the line shows the
                // boosted speed rather than the bonus. Speed 10 at Level 20 gives 10 + 10 × 100 /
                // 100 = 20.
                float increaseSpeed = 90 + user.CurrentAvatar.Level / 2;
                float _increasedSpeed = user.CurrentAvatar.Speed + (user.CurrentAvatar.Speed*increaseSpeed/100);

                _stats = MLManager.GetString("Duration") + ": " + Mathf.Round(duracion) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Speed") + ": " + Mathf.Round(_increasedSpeed) + "  %" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 42:
                _stats = "";
                float duracion42 = 5;
                // Damage per second is 1.25 × Damage: Damage 40 gives 50.
                float _damagePerSecond = damageAvatar * 1.25f;
                _stats = MLManager.GetString("Duration") + ": " + Mathf.Round(duracion42) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Damage per second") + ": " + Mathf.Floor(_damagePerSecond) + " hp" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 43:
                // 5 × Damage / 2: Damage 40 gives 100. The area is the full Range.
                float damageSkill3 = 5 * user.CurrentAvatar.Damage / 2;
                float radioSkill3 = user.CurrentAvatar.Range;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill3) + " hp" +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Floor(radioSkill3) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 44:
                _stats = "";
                float duracion44 = 5;
                _stats = MLManager.GetString("Duration") + ": " + Mathf.Round(duracion44) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 45:
                // 5 × Damage: Damage 40 gives 200. The area is the full Range.
                float damageSkill6 = user.CurrentAvatar.Damage *5;
                float diametroSkill6 = user.CurrentAvatar.Range;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill6) + " hp" +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Floor(diametroSkill6) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 46:
                // 2 × Damage: Damage 40 gives 80. The area is half the Range.
                float damageSkill5 = user.CurrentAvatar.Damage * 2;
                float distSkill5 = user.CurrentAvatar.Range / 2;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill5) + " hp" +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Floor(distSkill5) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 47:
                // Reads the user's own Level, not CurrentAvatar.Level as Striker active case 7
                // does. Level 20 gives 4 enemies and 3 s of overheating.
                float cantidadPersonas = 2 + user.Level / 10;
                float damageSkill7 = user.CurrentAvatar.Damage;
                float calentamiento = cantidadPersonas - 1;

                _stats = MLManager.GetString("Enemies") + ": " + Mathf.Floor(cantidadPersonas)+
                        "\n" + MLManager.GetString("First Hit Damage") + ": " + Mathf.Floor(damageSkill7) + " hp" +
                        "\n" + MLManager.GetString("Time OverHeating") + ": " + Mathf.Floor(calentamiento) + "sec" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec") + "";
                break;
            case 48:
                float Skill17 = 3 * user.CurrentAvatar.Damage;
                // The charge time 1.55 + Level/30 is floored, and the diameter 1 + Level/100 is
                // rounded. Level 30 shows a charge of 2 and a diameter of 1.
                float cargaSkill17 = 1.55f + (user.CurrentAvatar.Level / 30);
                float radioSkill17 = 1 + (user.CurrentAvatar.Level / 100);
                _stats = MLManager.GetString("Damage per second") + ": " + Mathf.Floor(Skill17) + " hp" +
                        "\n" + MLManager.GetString("Time Charge") + ": " + Mathf.Floor(cargaSkill17) + " sec" +
                        "\n" + MLManager.GetString("Bullet Diameter") + ": " + Mathf.Round(radioSkill17) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 49:
                float damageSkill8 = user.CurrentAvatar.Damage * 3;
                // The area is 0.6 × Range, floored: Range 10 gives 6.
                float areaSkill8 = user.CurrentAvatar.Range*.6f;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill8) + " hp" +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Floor(areaSkill8) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 50:
                float durationSkill9 = 5;
                float distSkill9 = user.CurrentAvatar.Range;
                _stats = MLManager.GetString("Duration") + ": " + Mathf.Round(durationSkill9) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Distance") + ": " + Mathf.Floor(distSkill9) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 2 + " " + MLManager.GetString("sec");
                break;
            case 51:
                float damageSkill10 = user.CurrentAvatar.Damage * 0.75f;
                float durationSkill10 = 5;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill10) + " hp" +
                        "\n" + MLManager.GetString("Duration") + ": " + Mathf.Round(durationSkill10) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 2 + " " + MLManager.GetString("sec");
                break;
            case 52:
                float damageSkill11 = user.CurrentAvatar.Damage *3;
                float distSkill11 = user.CurrentAvatar.Range / 2;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill11) + " hp" +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Floor(distSkill11) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 2 + " " + MLManager.GetString("sec");
                break;
            case 53:
                float damageSkill12 = user.CurrentAvatar.Damage;
                float durationSkill12 = 5;
                float radioSkill4 = user.CurrentAvatar.Range/2;
                _stats = MLManager.GetString("Damage") + ": " + Mathf.Floor(damageSkill12) + " hp" +
                        "\n" + MLManager.GetString("Duration") + ": " + Mathf.Round(durationSkill12) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Area") + ": " + Mathf.Floor(radioSkill4) + " mts" +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                break;
            case 54:
                // The Enemy Shields line uses 2 × Damage and the Enemy Life line uses half of
                // Damage. The duration prints as the plain constant.
                float scSkill14 = user.CurrentAvatar.Damage * 2;
                float ehSkill14 = user.CurrentAvatar.Damage / 2;
                float durationSkill14 = 5;
                _stats = MLManager.GetString("Enemy Shields") + ": " + Mathf.Floor(scSkill14) + " hp" +
                         "\n" + MLManager.GetString("Enemy Life") + ": " + Mathf.Floor(ehSkill14) + " hp" +
                         "\n" + MLManager.GetString("Duration") + ": " + durationSkill14 + " " + MLManager.GetString("sec") +
                         "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 2 + " " + MLManager.GetString("sec");
                break;
            case 55:
                // Uses the same two products as case 54, but the half-Damage value fills the
                // Shields line and the doubled value fills the Life line. The duration is 5 + the
                // user's Level/20, floored.
                float Skill15 = user.CurrentAvatar.Damage * 2;
                float Skill15ps = user.CurrentAvatar.Damage / 2;
                float durationSkill54 = 5+(user.Level/20);
                _stats = MLManager.GetString("Enemy Shields") + ": " + Mathf.Floor(Skill15ps) + " hp" +
                        "\n" + MLManager.GetString("Enemy Life") + ": " + Mathf.Floor(Skill15) + " hp" +
                        "\n" + MLManager.GetString("Duration") + ": " + Mathf.Floor(durationSkill54) + " " + MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown * 2 + " " + MLManager.GetString("sec");
                break;
            case 56:
                float duracionSkill17 = 5;
                float timestSkillSkill17 = 2;
                // A 10 % stun chance, printed as 0.1 × 100 floored, which gives 10.
                float probablyStunSkill17 = 0.1f;
                float Skill17Damage = user.CurrentAvatar.Damage;
                _stats = MLManager.GetString("Duration") + ": " + Mathf.FloorToInt(duracionSkill17) + " "+ MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Time Stun") + ": " + Mathf.Round(timestSkillSkill17) +" "+ MLManager.GetString("sec") +
                        "\n" + MLManager.GetString("Damage") + ": " + Mathf.Floor(Skill17Damage) +" hp"+
                        "\n" + MLManager.GetString("Pbb Stun") + ": " + Mathf.Floor(probablyStunSkill17 * 100) + " %"+
                        "\n" + MLManager.GetString("Cooldown") + ": " + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown + " " + MLManager.GetString("sec");
                // Repeats the cooldown lookup for the log, so it also needs a matching ability.
                Debug.Log("COOLDOWN" + user.CurrentAvatar.Abilities.Where(x => x.Id == skillId).FirstOrDefault().Cooldown);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Builds text for Gunner passive ids 41 to 44 from the user's Level or the avatar's Range. The
    /// percent sign follows each number with no space.
    /// </summary>
    private void PasiveToGunner(int skillId)
    {
        switch (skillId)
        {
            case 41:
                // 30 + the user's Level/10, floored: Level 20 gives 32 %.
                float porcentajeCd = 30 + user.Level/10;
                _stats = MLManager.GetString("Damage Multiplier") + ": " + Mathf.Floor(porcentajeCd) + "%";
                break;
            case 42:
                // 20 + the user's Level/5, floored: Level 20 gives 24 %.
                float porcentajedamage = 20 + user.Level / 5;
                _stats = MLManager.GetString("Damage Multiplier") + ": " + Mathf.Floor(porcentajedamage) + "%";
                break;
            case 43:
                // A third of Range fills the Speed line, and 10 + Level/10 fills the endurance
                // line. Both are floored.
                float ralentiSkill3 = user.CurrentAvatar.Range / 3;
                float endurance = 10 + user.Level/10;

                _stats = MLManager.GetString("Speed") + ": " + Mathf.Floor(ralentiSkill3) + "sec" +
                        "\n" + MLManager.GetString("Reduced Endurance") + ": " + Mathf.Floor(endurance)+"%";
                break;
            case 44:
                // 3 % of Range, floored: Range 100 gives 3.
                float wal = user.CurrentAvatar.Range *.03f;
                _stats = MLManager.GetString("Damage Multiplier") + ": " + Mathf.Floor(wal) + "%";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns the floored percent by which n2 is above n1, negative when it is below. With n1 200,
    /// n2 250 gives 125 − 100 = 25 and n2 50 gives −75. An n1 of 0 is float division, which gives
    /// infinity or NaN rather than throwing.
    /// </summary>
    public static float GetPercentage(float n1, float n2)
    {
        float totalPercent = 100;
        float result = (n2 * totalPercent) / n1;
        // Floor works toward negative infinity, so a drop of 41.2 % is shown as −42.
        return Mathf.Floor(result - totalPercent);
    }
}
