/*
 * Gunner version of the avatar: it binds its joints by name and maps arm armor onto its two wing
 * joints, falling back to a basic mortar model when no arm armor is found. Its body slot covers
 * only chest and abdomen, while the hip moves to the legs together with a sphere piece. Two weapon
 * pieces go on the right and left weapon joints. Clear is overridden to match these slots, and any
 * other property falls through to the base version.
 */
using UnityEngine;
using Bravavia.Serializable;

namespace Bravavia
{
    public class GunnerAvatar : GenericAvatar
    {
        [SerializeField]
        private GameObject sphere;

        [Header("Weapon")]

        [SerializeField]
        private GameObject weaponR;
        [SerializeField]
        private GameObject weaponL;

        /// <summary>
        /// Holds the clone that ChangeLegs places on the sphere joint; it is destroyed along with
        /// the other leg pieces.
        /// </summary>
        private GameObject sphereHolder;

        private const string legName = "Pierna";
        private const string mortarBasicFbxName = "MortarBasic";

        /// <summary>
        /// Loaded on the first arm change that finds no armor, then kept for later calls.
        /// </summary>
        private GameObject mortarBasicFbx;

        /// <summary>
        /// avatarType has to be set before any ChangeWeapon, since WeaponApplier uses it to pick
        /// the default weapon.
        /// </summary>
        private void Awake()
        {
            this.avatarType = AvatarType.Gunner;
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, filling the
        /// serialized joints by name. The first name not found makes FindPiece return null, the
        /// .gameObject access throws, and every assignment after it is skipped.
        /// </summary>
        private void Reset()
        {
            try
            {
                head = FindPiece(transform, "joint_Gunner_Cabeza").gameObject;
                chest = FindPiece(transform, "joint_Gunner_Pecho").gameObject;
                abdomen = FindPiece(transform, "joint_Gunner_Abdomen").gameObject;
                hip = FindPiece(transform, "joint_Gunner_Root_Cadera").gameObject;

                // The wing fields take the Mortero joints; ChangeArms places arm armor on them.
                wingL = FindPiece(transform, "joint_Gunner_Mortero_I").gameObject;
                wingR = FindPiece(transform, "joint_Gunner_Mortero_D").gameObject;

                thighL = FindPiece(transform, "joint_Gunner_Muslo_I").gameObject;
                thighR = FindPiece(transform, "joint_Gunner_Muslo_D").gameObject;
                sphere = FindPiece(transform, "Cont_Gunner_Esfera").gameObject;

                weaponR = FindPiece(transform, "Cont_Gunner_Armao_D").gameObject;
                weaponL = FindPiece(transform, "Cont_Gunner_Arma_I").gameObject;
            }
            catch (System.Exception ex)
            {
                Debug.Log("Some wrong names my friend, check your code.\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// When no armor exists for id, the basic mortar model is cloned onto both wing joints
        /// instead, so an unknown id leaves basic mortars rather than empty wings, provided that
        /// model loads.
        /// </summary>
        public override void ChangeArms(int id)
        {
            Clear(AvatarProperty.Arms);

            Armor armor = JsonAssets.GetArmor(id);

            if (armor != null)
            {
                ArmorPieceApplier(armor, wingRName, wingR, out wingRHolder);
                ArmorPieceApplier(armor, wingLName, wingL, out wingLHolder);
            }
            else
            {
                if(mortarBasicFbx == null)
                {
                    mortarBasicFbx = AssetBundlesManager.GetAsset<GameObject>("models/armor", mortarBasicFbxName);
                }

                if(mortarBasicFbx != null)
                {
                    MortarApplier(wingLName, wingL, out wingLHolder);
                    MortarApplier(wingRName, wingR, out wingRHolder);
                }
            }
        }

        public override void ChangeBody(int id)
        {
            Clear(AvatarProperty.Body);

            Armor armor = JsonAssets.GetArmor(id);

            if (armor != null)
            {
                ArmorPieceApplier(armor, chestName, chest, out chestHolder);
                ArmorPieceApplier(armor, abdomenName, abdomen, out abdomenHolder);
            }
        }

        public override void ChangeLegs(int id)
        {
            Clear(AvatarProperty.Legs);

            Armor armor = JsonAssets.GetArmor(id);

            if (armor != null)
            {
                // The Pierna piece goes on the sphere joint, and the hip piece belongs to the legs
                // here rather than to the body.
                ArmorPieceApplier(armor, legName, sphere, out sphereHolder);
                ArmorPieceApplier(armor, thighLName, thighL, out thighLHolder);
                ArmorPieceApplier(armor, thighRName, thighR, out thighRHolder);
                ArmorPieceApplier(armor, hipName, hip, out hipHolder);
            }
        }

        public override void ChangeWeapon(int id)
        {
            Clear(AvatarProperty.Weapon);

            Weapon weapon = JsonAssets.GetWeapon(id);
            // ArmaD goes on weaponR and ArmaI on weaponL, paired by index.
            WeaponApplier(weapon, new string[] { "ArmaD", "ArmaI" }, new GameObject[] { weaponR, weaponL });
        }

        /// <summary>
        /// Works like ArmorPieceApplier but takes pieces from the cached mortar model and reuses
        /// the main texture of the first SkinnedMeshRenderer under the avatar, so the mortars share
        /// the avatar's own texture.
        /// </summary>
        protected void MortarApplier(string pieceName, GameObject parent, out GameObject pieceHolder)
        {
            pieceHolder = null;
            Transform part = mortarBasicFbx != null ? mortarBasicFbx.transform.Find(pieceName) : null;

            if (part != null)
            {
                pieceHolder = Instantiate(part.gameObject);
                ResetPosition(pieceHolder, parent);

                Material material = pieceHolder.GetComponent<Renderer>().material;

                Texture texture = gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture;

                material.shader = Shader.Find("Bravavia/AvatarArmor");
                material.SetTexture("_Texture", texture);
            }
        }

        /// <summary>
        /// Mirrors the slot layout of the Change overrides; Head and Color fall through to the base
        /// version.
        /// </summary>
        public override void Clear(AvatarProperty property)
        {
            switch (property)
            {
                case AvatarProperty.Arms:
                    Destroy(wingLHolder);
                    Destroy(wingRHolder);
                    break;

                case AvatarProperty.Body:
                    Destroy(chestHolder);
                    Destroy(abdomenHolder);
                    break;

                case AvatarProperty.Legs:
                    Destroy(sphereHolder);
                    Destroy(thighLHolder);
                    Destroy(thighRHolder);
                    Destroy(hipHolder);
                    break;

                case AvatarProperty.Weapon:

                    // Destroys every child of both weapon joints, whatever placed it there, before
                    // ChangeWeapon attaches the new pieces.
                    foreach (Transform child in weaponR.transform)
                    {
                        Destroy(child.gameObject);
                    }

                    foreach (Transform child in weaponL.transform)
                    {
                        Destroy(child.gameObject);
                    }
                    break;

                default: // Same commons methods
                    base.Clear(property);
                    break;
            }
        }
    }
}
