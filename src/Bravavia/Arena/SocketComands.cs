namespace Bravavia.Arena
{
    /// <summary>
    /// The codes of the animation messages between avatars: msg of "sA" and "aN" (the player's
    /// action), and h of "rH" for the skills aimed at a point of the ground.
    /// </summary>
    public enum SocketComands
    {
        SetSpeed = 1,
        AutoAttack = 2,
        KillPlayer = 3,
        OnHit1 = 4,
        OnHit2 = 5,
        AA2 = 6,
        GKing = 9,
        Conquer = 10,
        Skill11 = 11,
        Skill12 = 12,
        Skill13 = 13,
        Skill14 = 14,
        Skill17 = 17,
        CKnock = 25,
        C4 = 26,
        Stun = 27
    }
}
