/*
 * Adapts the generic avatar for the Striker: it tags itself as Striker, binds its rig joints by
 * name, and extends body and weapon handling with two wings and a weapon container. Armor wing
 * pieces are kept in holder fields so that clearing the body can remove them. Changing the weapon
 * always clears the container's children before the new weapon is attached.
 */
using UnityEngine;
using Bravavia.Serializable;
namespace Bravavia
{

    public class StrikerAvatar : GenericAvatar
    {
        [Header("Weapon")]
        [SerializeField]
        private GameObject weapon;

        private void Awake()
        {
            avatarType = AvatarType.Striker;
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, so the joint
        /// fields are filled there by name. If a lookup fails and an exception results, the catch
        /// logs it and the fields after the failing one keep their previous values.
        /// </summary>
        private void Reset()
        {
            try
            {
                head = FindPiece(transform, "joint_Cabeza_Striker").gameObject;
                chest = FindPiece(transform, "joint_Pecho_Striker").gameObject;
                abdomen = FindPiece(transform, "joint_Abdomen_Striker").gameObject;
                hip = FindPiece(transform, "joint_Cadera_Striker").gameObject;
                wingL = FindPiece(transform, "joint_Ala_Striker_I").gameObject;
                wingR = FindPiece(transform, "joint_Ala_Striker_D").gameObject;
                forearmL = FindPiece(transform, "joint_Ante_brazo_Striker_I").gameObject;
                forearmR = FindPiece(transform, "joint_Ante_brazo_Striker_D").gameObject;
                armL = FindPiece(transform, "joint_Brazo_Striker_I").gameObject;
                armR = FindPiece(transform, "joint_Brazo_Striker_D").gameObject;
                legL = FindPiece(transform, "joint_Pierna_I").gameObject;
                legR = FindPiece(transform, "joint_Pierna_D").gameObject;
                thighL = FindPiece(transform, "joint_Muslo_I").gameObject;
                thighR = FindPiece(transform, "joint_Muslo_D").gameObject;
                footL = FindPiece(transform, "joint_Pie_I").gameObject;
                footR = FindPiece(transform, "joint_Pie_D").gameObject;
                forefootL = FindPiece(transform, "joint_PuntaPie_Striker_I").gameObject;
                forefootR = FindPiece(transform, "joint_PuntaPie_Striker_D").gameObject;
                weapon = FindPiece(transform, "Cont_Arma_Striker").gameObject;
            }
            catch (System.Exception e)
            {
                Debug.Log("Some wrong names my friend, check your code.\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// After the base change, the wing pieces are added only when JsonAssets finds armor for
        /// the id. The out holders are what Clear(Body) destroys later.
        /// </summary>
        public override void ChangeBody(int id)
        {
            base.ChangeBody(id);
            Armor armor = JsonAssets.GetArmor(id);
            if (armor != null)
            {
                ArmorPieceApplier(armor, wingRName, wingR, out wingRHolder);
                ArmorPieceApplier(armor, wingLName, wingL, out wingLHolder);
            }
        }

        public override void ChangeWeapon(int id)
        {
            Clear(AvatarProperty.Weapon);
            Weapon weap = JsonAssets.GetWeapon(id);
            WeaponApplier(weap, new string[] { weap.name }, new GameObject[] { weapon } );
        }

        /// <summary>
        /// Clearing the weapon destroys every child of the weapon container and skips the base
        /// Clear. Object.Destroy is deferred to the end of the frame, so destroying children while
        /// iterating over them is allowed.
        /// </summary>
        public override void Clear(AvatarProperty property)
        {
            switch (property)
            {
                case AvatarProperty.Body:
                    base.Clear(property);
                    Destroy(wingLHolder);
                    Destroy(wingRHolder);
                    break;
                case AvatarProperty.Weapon:
                    foreach (Transform ammo in weapon.transform)
                    {
                        Destroy(ammo.gameObject);
                    }
                    break;
                default:
                    base.Clear(property);
                    break;
            }
        }

    }

}
