namespace Bravavia.Arena
{
    /// <summary>
    /// The battle's result for the player, the "ev" of the server's end message "fP".
    /// </summary>
    public enum EventState
    {
        VICTORIA = 1,
        MUERTE = 2,
        PERDIDA = 3,
        ABANDONO = 4,
        AFK = 10,
        EMPATE = 18
    }
}
