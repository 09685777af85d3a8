/*
 * Fits the Fixer avatar's gear onto its model joints. Awake sets the avatar type, Reset finds the
 * body joints and the six wing-segment joints by name, and the overrides swap armor and weapons.
 * Each change first runs Clear for its slot, so old pieces are destroyed before new ones attach.
 * Arms pieces go under the two wing joints and weapons under the six segment joints. Slots not
 * handled here fall through to the base class.
 */
namespace Bravavia
{
    using UnityEngine;
    using Bravavia.Serializable;
    using System;

    /// <summary>
    /// Class for managing the Fixer avatar type.
    /// </summary>
    public class FixerAvatar : GenericAvatar
    {
        [Header("Weapon")]
        [SerializeField] private GameObject wingL1;
        [SerializeField] private GameObject wingL2;
        [SerializeField] private GameObject wingL3;

        [SerializeField] private GameObject wingR1;
        [SerializeField] private GameObject wingR2;
        [SerializeField] private GameObject wingR3;


        void Awake()
        {
            avatarType = AvatarType.Fixer;
        }

        /// <summary>
        /// In editor function to be able to find easier all the
        /// necessary components and clear all unused referencies.
        /// </summary>
        void Reset()
        {
            try
            {
                // Any exception stops the remaining lookups. Fields set before it keep their new
                // joints, later fields keep what they held, and only a log entry reports it.
                head = FindPiece(transform, "joint_Cabeza_FIxer").gameObject;
                abdomen = FindPiece(transform, "Fixer_joint_Cuerpo").gameObject;
                wingL = FindPiece(transform, "joint_Ala_I_Fixer").gameObject;
                wingR = FindPiece(transform, "joint_Ala_D_Fixer").gameObject;
                legL = FindPiece(transform, "joint_Pierna_I_Fixer").gameObject;
                legR = FindPiece(transform, "joint_Pierna_D_Fixer").gameObject;

                wingL1 = FindPiece(transform, "joint_Ala1_I").gameObject;
                wingL2 = FindPiece(transform, "joint_Ala2_I").gameObject;
                wingL3 = FindPiece(transform, "joint_Ala3_I").gameObject;

                wingR1 = FindPiece(transform, "joint_Ala1_D").gameObject;
                wingR2 = FindPiece(transform, "joint_Ala2_D").gameObject;
                wingR3 = FindPiece(transform, "joint_Ala3_D").gameObject;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Some wrong names my friend, check your code.\n" + e.StackTrace);
            }
        }

        public override void ChangeArms(int id)
        {
            Clear(AvatarProperty.Arms);
            Armor armor = JsonAssets.GetArmor(id);
            if (armor != null)
            {
                // The holders come back through out parameters so that Clear can destroy them on
                // the next change. An id with no armor leaves both wings bare.
                ArmorPieceApplier(armor, wingRName, wingR, out wingRHolder);
                ArmorPieceApplier(armor, wingLName, wingL, out wingLHolder);
            }
        }

        public override void ChangeWeapon(int id)
        {
            Clear(AvatarProperty.Weapon);
            Weapon weapon = JsonAssets.GetWeapon(id);
            // Names and joints pair by position, from AlaD1 with wingR1 through AlaI3 with wingL3,
            // so both arrays must keep the same order.
            WeaponApplier(weapon, new string[] { "AlaD1", "AlaD2", "AlaD3", "AlaI1", "AlaI2", "AlaI3"},
                new GameObject[] { wingR1, wingR2, wingR3, wingL1, wingL2, wingL3 });
        }

        public override void Clear(AvatarProperty property)
        {
            switch (property)
            {
                case (AvatarProperty.Arms):
                    // Arms removal destroys the holder objects, while weapon removal goes through
                    // DestroyPiece on each segment joint.
                    Destroy(wingLHolder);
                    Destroy(wingRHolder);
                    break;
                case (AvatarProperty.Weapon):
                    DestroyPiece(wingR1);
                    DestroyPiece(wingR2);
                    DestroyPiece(wingR3);
                    DestroyPiece(wingL1);
                    DestroyPiece(wingL2);
                    DestroyPiece(wingL3);
                    break;
                default:
                    base.Clear(property);
                    break;
            }
        }
    }
}
