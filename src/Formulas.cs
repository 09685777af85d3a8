/*
 * Computes avatar stats from the current avatar's level for the Striker, Fixer and Gunner types.
 * Damage, health, range and cooldown are built by calling the base stat methods. The user manager
 * is read into a static field once, when the class is first used, while FixerEndurance reads
 * UserManager.Instance on each call. Each level-based method needs a current avatar to be set.
 */
using Bravavia;
using UnityEngine;

public class Formulas {
    private static UserManager user = UserManager.Instance;

    /// <summary>
    /// Returns the floored percentage change from n1 to n2. For example, n1 of 50 and n2 of 75 give
    /// 150 minus 100, so 50.
    /// </summary>
    public static float GetPercentage(float n1, float n2) {
        const float a = 100;
        var percentage = (n2 * a) / n1;
        return Mathf.Floor(percentage - a);
    }

    public static float StrikerStrenght() {
        return 13.5f + (1.5f * user.CurrentAvatar.Level);
    }

    public static float StrikerSpeed() {
        return 9 + user.CurrentAvatar.Level;
    }

    public static float StrikerPenetration() {
        return 9 + user.CurrentAvatar.Level;
    }

    public static float StrikerRange() {
        return 4f + (StrikerPenetration() / 10f);
    }

    public static float StrikerCooldown(float n = 1) {
        // At level 1, speed is 10 and (15 - 1 + 1) / 2 = 7.5, floored to 7 when n is 1.
        // FixerCooldown skips the floor.
        return Mathf.Floor((15f - (StrikerSpeed() / 10) + user.CurrentAvatar.Level) / 2 * n);
    }

    public static float StrikerEndurance() {
        return 13.5f + (1.5f * user.CurrentAvatar.Level);
    }

    public static float StrikerAI() {
        return 9 + user.CurrentAvatar.Level;
    }

    public static float StrikerDamage(float n = 1) {
        // The two terms average to strength itself. At level 1, strength is 15 and (7.5 + 22.5) /
        // 2 = 15, which is then multiplied by n.
        return (((StrikerStrenght() / 2) + (StrikerStrenght() * 1.5f)) / 2) * n;
    }

    public static float StrikerHealth() {
        return StrikerEndurance() * 15f;
    }

    public static float StrikerShield() {
        return StrikerAI() * 15f;
    }

    public static float FixerCooldown(float n = 1) {
        return ((15f - (FixerSpeed() / 10) + user.CurrentAvatar.Level) / 2) * n;
    }

    public static float FixerSpeed() {
        return 15f * user.CurrentAvatar.Level;
    }

    public static float FixerStrenght() {
        return 9 + user.CurrentAvatar.Level;
    }

    public static float FixerPenetration() {
        return 9 + user.CurrentAvatar.Level;
    }

    public static float FixerDamage(float n = 1) {
        return (((FixerStrenght() / 2) + (FixerStrenght() * 1.5f)) / 2) * n;
    }

    public static float FixerRange() {
        return 4f + (FixerPenetration() / 10f);
    }

    public static float FixerEndurance() {
        return 9 + UserManager.Instance.CurrentAvatar.Level;
    }

    public static float FixerHealht() {
        return 15 * FixerEndurance();
    }

    public static float GunnerStrenght() {
        return 9 + user.CurrentAvatar.Level;
    }

    public static float GunnerSpeed() {
        return 13.5f + (1.5f * user.CurrentAvatar.Level);
    }

    public static float GunnerEndurance() {
        return 9 + user.CurrentAvatar.Level;
    }

    public static float GunnerCooldown() {
        return (15 - (GunnerSpeed() / 10)) / 2;
    }
}
