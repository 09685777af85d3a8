namespace Bravavia
{
    /// <summary>
    /// An avatar model whose parts can be changed.
    /// </summary>
    public interface IAvatar
    {
        void ChangeHead(int id);
        void ChangeBody(int id);
        void ChangeArms(int id);
        void ChangeLegs(int id);
        void ChangeBodyColor(int id);
        void ChangeWeapon(int id);
        void PlayAnimation(string name);
    }
}
