/*
 * Dresses a jointed avatar in armor and weapons loaded from asset bundles. Each Change call first
 * clears its slot through Clear and looks the item up in JsonAssets. It then passes each piece
 * name and joint to ArmorPieceApplier, which clones the named child of the cached model, attaches
 * it to the joint with zero offset and switches its material to the armor shader with a texture,
 * an optional color mask and an optional transparency mask. Weapons take a similar path through
 * WeaponApplier and ConfigureWeaponMaterial and are tagged so ChangeBodyColor leaves them alone.
 * Subclasses bind the joint fields, set avatarType and implement ChangeWeapon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Bravavia.Serializable;

namespace Bravavia
{
    public abstract class GenericAvatar : MonoBehaviour, IAvatar
    {
        [Header("Joints")]

        [SerializeField]
        protected GameObject head;
        [SerializeField]
        protected GameObject chest;
        [SerializeField]
        protected GameObject abdomen;
        [SerializeField]
        protected GameObject hip;
        [SerializeField]
        protected GameObject wingL;
        [SerializeField]
        protected GameObject wingR;
        [SerializeField]
        protected GameObject forearmL;
        [SerializeField]
        protected GameObject forearmR;
        [SerializeField]
        protected GameObject armL;
        [SerializeField]
        protected GameObject armR;
        [SerializeField]
        protected GameObject legL;
        [SerializeField]
        protected GameObject legR;
        [SerializeField]
        protected GameObject thighL;
        [SerializeField]
        protected GameObject thighR;
        [SerializeField]
        protected GameObject footL;
        [SerializeField]
        protected GameObject footR;
        [SerializeField]
        protected GameObject forefootL;
        [SerializeField]
        protected GameObject forefootR;

        /// <summary>
        /// Each holder keeps the clone placed on the matching joint so Clear can destroy it before
        /// the slot is refilled; ArmorPieceApplier sets it to null when no piece is made.
        /// </summary>
        protected GameObject headHolder;
        protected GameObject chestHolder;
        protected GameObject abdomenHolder;
        protected GameObject hipHolder;
        protected GameObject wingLHolder;
        protected GameObject wingRHolder;
        protected GameObject forearmLHolder;
        protected GameObject forearmRHolder;
        protected GameObject armLHolder;
        protected GameObject armRHolder;
        protected GameObject legLHolder;
        protected GameObject legRHolder;
        protected GameObject thighLHolder;
        protected GameObject thighRHolder;
        protected GameObject footLHolder;
        protected GameObject footRHolder;
        protected GameObject forefootLHolder;
        protected GameObject forefootRHolder;

        /// <summary>
        /// Names of the child objects looked up directly under an armor model's root; a model with
        /// no child of that exact name gives no piece for that joint.
        /// </summary>
        protected const string headName = "Cabeza";
        protected const string chestName = "Pecho";
        protected const string abdomenName = "Abdomen";
        protected const string hipName = "Cadera";
        protected const string wingLName = "Ala_I";
        protected const string wingRName = "Ala_D";
        protected const string forearmLName = "Antebrazo_I";
        protected const string forearmRName = "Antebrazo_D";
        protected const string armLName = "Brazo_I";
        protected const string armRName = "Brazo_D";
        protected const string legLName = "Pierna_I";
        protected const string legRName = "Pierna_D";
        protected const string thighLName = "Muslo_I";
        protected const string thighRName = "Muslo_D";
        protected const string footLName = "Pie_I";
        protected const string footRName = "Pie_D";
        protected const string forefootLName = "PuntaPie_I";
        protected const string forefootRName = "PuntaPie_D";

        /// <summary>
        /// Set by subclasses; WeaponApplier compares its integer value with each weapon's
        /// avatarType when it falls back to a default weapon.
        /// </summary>
        protected AvatarType avatarType;

        /// <summary>
        /// Armor models keyed by groupId, so each model is loaded from the bundle once per avatar;
        /// a null load result is cached too and is not requested again.
        /// </summary>
        private Dictionary<int, GameObject> armorCache = new Dictionary<int, GameObject>();

        /// <summary>
        /// Depth-first search that checks the node itself before its children and returns the first
        /// exact name match, or null when the subtree has none.
        /// </summary>
        protected Transform FindPiece(Transform parent, string name)
        {
            if (parent.name.Equals(name))
            {
                return parent;
            }

            foreach (Transform child in parent)
            {
                Transform piece = FindPiece(child, name);
                if (piece != null)
                {
                    return piece;
                }
            }
            return null;
        }

        /// <summary>
        /// The old head holder is destroyed first, so an unknown id leaves the slot empty rather
        /// than keeping the previous piece.
        /// </summary>
        public virtual void ChangeHead(int id)
        {
            Clear(AvatarProperty.Head);

            Armor armor = JsonAssets.GetArmor(id);

            if (armor != null)
            {
                ArmorPieceApplier(armor, headName, head, out headHolder);
            }
        }

        public virtual void ChangeBody(int id)
        {
            Clear(AvatarProperty.Body);

            Armor armor = JsonAssets.GetArmor(id);

            if (armor != null)
            {
                ArmorPieceApplier(armor, chestName, chest, out chestHolder);
                ArmorPieceApplier(armor, abdomenName, abdomen, out abdomenHolder);
                ArmorPieceApplier(armor, hipName, hip, out hipHolder);
            }
        }

        public virtual void ChangeArms(int id)
        {
            Clear(AvatarProperty.Arms);

            Armor armor = JsonAssets.GetArmor(id);

            if (armor != null)
            {
                ArmorPieceApplier(armor, forearmRName, forearmR, out forearmRHolder);
                ArmorPieceApplier(armor, forearmLName, forearmL, out forearmLHolder);
                ArmorPieceApplier(armor, armRName, armR, out armRHolder);
                ArmorPieceApplier(armor, armLName, armL, out armLHolder);
            }
        }

        public virtual void ChangeLegs(int id)
        {
            Clear(AvatarProperty.Legs);

            Armor armor = JsonAssets.GetArmor(id);

            if (armor != null)
            {
                ArmorPieceApplier(armor, thighRName, thighR, out thighRHolder);
                ArmorPieceApplier(armor, thighLName, thighL, out thighLHolder);
                ArmorPieceApplier(armor, legRName, legR, out legRHolder);
                ArmorPieceApplier(armor, legLName, legL, out legLHolder);
                ArmorPieceApplier(armor, footRName, footR, out footRHolder);
                ArmorPieceApplier(armor, footLName, footL, out footLHolder);
                ArmorPieceApplier(armor, forefootRName, forefootR, out forefootRHolder);
                ArmorPieceApplier(armor, forefootLName, forefootL, out forefootLHolder);
            }
        }

        /// <summary>
        /// Tints every non-weapon renderer that still uses the Standard shader through its emission
        /// color; armor pieces switched to the armor shader by ArmorPieceApplier, and anything
        /// tagged by AddWeaponTag, are left as they are.
        /// </summary>
        public virtual void ChangeBodyColor(int id)
        {
            BodyColor color = JsonAssets.GetBodyColor(id);
            
            try
            {
                // The Weapon tag is the one AddWeaponTag sets, which keeps weapon meshes and their
                // effects out of the tint.
                var colorGroupParts = transform.GetComponentsInChildren<Renderer>().Where(x => !x.gameObject.CompareTag("Weapon"));

                foreach (Renderer rend in colorGroupParts)
                {
                    if (rend.material.shader.name.Equals("Standard"))
                    {
                        // Reading rend.material gives that renderer its own material instance, so
                        // the tint does not reach other objects sharing the asset. Any exception,
                        // including one from a null color, is caught below and only its stack
                        // trace is logged.
                        rend.material.SetColor("_EmissionColor", new Color32((byte)color.r, (byte)color.g, (byte)color.b, 1));
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.StackTrace);
            }
        }

        /// <summary>
        /// Clones the child named pieceName from the armor's group model, attaches it to parent and
        /// sets up its material; pieceHolder returns the clone, or null when the armor, model or
        /// child is missing, so the caller's holder field is cleared.
        /// </summary>
        protected void ArmorPieceApplier(Armor armor, string pieceName, GameObject parent, out GameObject pieceHolder)
        {
            pieceHolder = null;

            if (armor == null)
            {
                Debug.Log("Armor not found.");
                return;
            }

            // Loaded once per groupId; later calls for the same group, even for a different slot,
            // reuse the cached model.
            if (!armorCache.ContainsKey(armor.groupId))
            {
                armorCache.Add(armor.groupId, AssetBundlesManager.GetAsset<GameObject>("models/armor", armor.groupId));
            }

            GameObject asset = armorCache[armor.groupId];

            // Transform.Find with a plain name searches only the direct children of the model
            // root, unlike FindPiece, which walks the whole subtree.
            Transform part = asset != null ? asset.transform.Find(pieceName) : null;

            if (part != null)
            {
                // Instantiate makes a free-standing copy and leaves the cached model untouched;
                // ResetPosition then snaps the copy onto the joint.
                pieceHolder = Instantiate(part.gameObject);
                ResetPosition(pieceHolder, parent);

                // Expects a Renderer on the piece's root object; the material read here is an
                // instance owned by this clone alone.
                Material material = pieceHolder.GetComponent<Renderer>().material;

                Texture2D texture = AssetBundlesManager.GetAsset<Texture2D>("textures/armor", armor.groupId);

                material.shader = Shader.Find("Bravavia/AvatarArmor");
                material.SetTexture("_Texture", texture);

                // Main armor keeps its texture colors as they are; any other armor gets the
                // group's color mask and is tinted with armor.RGBAColor through it.
                if (!armor.main)
                {
                    Texture2D mask = AssetBundlesManager.GetAsset<Texture2D>("masks/armor", armor.groupId);
                    
                    material.SetTexture("_ColorMask", mask);
                    material.SetColor("_Color", armor.RGBAColor);
                }

                // The transparency mask is optional and its key joins the prefix with the groupId,
                // so groupId 12 gives transparency12.
                Texture2D maskTransparency = AssetBundlesManager.GetAsset<Texture2D>("masks/armor", "transparency" + armor.groupId);
                if (maskTransparency != null)
                {
                    material.SetTexture("_TransparencyMask", maskTransparency);
                }
            }
        }

        /// <summary>
        /// Attaches a weapon model to the given joints. pieceNames[i] goes on parents[i], so
        /// parents needs at least as many entries as pieceNames; with a single name the whole model
        /// goes on parents[0] and the name itself is not used.
        /// </summary>
        protected void WeaponApplier(Weapon weapon, string[] pieceNames, GameObject[] parents)
        {
            if (weapon == null)
            {
                Debug.Log("Weapon not found, applying the default.");

                // A missing weapon is replaced by the first entry marked isDefault for this
                // avatar's avatarType, which the subclass must have set beforehand.
                weapon = JsonAssets.Weapons.FirstOrDefault(x => x.avatarType == (int)this.avatarType && x.isDefault);
            }

            GameObject asset = AssetBundlesManager.GetAsset<GameObject>("models/weapons", weapon.groupId);

            if (asset == null)
            {
                Debug.Log("Fbx: " + weapon.name + " no found.");
                return;
            }

            string pieceName = null;
            GameObject pieceHolder = null;
            GameObject parent = null;

            if (pieceNames.Length == 1) // Asume single object that parent could have a few meshes
            {
                pieceHolder = Instantiate(asset);
                parent = parents[0];

                ResetPosition(pieceHolder, parent);
                AddWeaponTag(pieceHolder);

                ConfigureWeaponMaterial(weapon, pieceHolder);
            }
            else
            {
                // For example, the Gunner passes ArmaD and ArmaI with its right and left weapon
                // joints: each name is looked up among the model root's direct children and placed
                // on its paired joint.
                for (int i = 0; i < pieceNames.Length; i++)
                {
                    pieceName = pieceNames[i];
                    parent = parents[i];

                    // Animator is tested through UnityEngine.Object's implicit bool conversion,
                    // which is false when the component is missing.
                    bool isAnimable = asset.GetComponent<Animation>() != null || asset.GetComponent<Animator>();
                    Transform part = asset.transform.Find(pieceName);

                    if (part != null)
                    {
                        GameObject holder = null;

                        // The full clone keeps the piece inside the hierarchy its Animation or
                        // Animator drives; the piece is zeroed inside the clone, then the clone is
                        // zeroed on the joint.
                        if (isAnimable) // Fbx with animations, we need clone the entire object for apply child-clean.
                        {
                            holder = Instantiate(asset);
                            pieceHolder = holder.transform.Find(pieceName).gameObject;

                            ResetPosition(pieceHolder, holder);
                            ResetPosition(holder, parent);
                        }
                        else
                        {
                            pieceHolder = Instantiate(part.gameObject);
                            ResetPosition(pieceHolder, parent);
                        }

                        AddWeaponTag(pieceHolder);
                        ConfigureWeaponMaterial(weapon, pieceHolder);

                        if (isAnimable) // Fbx with animations, after apply resetPosition, we need delete the other meshes and the object holder clone.
                        {
                            // Destroy takes effect at the end of the frame, so childCount does not
                            // shrink while this loop runs and every direct child is visited; only
                            // children whose name differs from the piece are removed.
                            for (int j = 0; j < holder.transform.childCount; j++)
                            {
                                Transform child = holder.transform.GetChild(j);
                                if (!child.name.Equals(pieceName))
                                {
                                    Destroy(child.gameObject);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("Piece: " + pieceName + " not found");
                    }
                }
            }
        }

        /// <summary>
        /// Puts the armor shader and the weapon texture on every non-particle renderer under asset,
        /// then tints the particle renderers; nothing changes when the texture, looked up by
        /// weapon.texture rather than groupId, is missing.
        /// </summary>
        private void ConfigureWeaponMaterial(Weapon weapon, GameObject asset)
        {
            Texture2D texture = AssetBundlesManager.GetAsset<Texture2D>("textures/weapons", weapon.texture);
            Texture2D mask = AssetBundlesManager.GetAsset<Texture2D>("masks/weapons", weapon.groupId);
            Texture2D textureMaskTransparency = AssetBundlesManager.GetAsset<Texture2D>("masks/weapons", "Transparency" + weapon.groupId);
            
            if (texture != null)
            {
                foreach (Renderer rend in asset.GetComponentsInChildren<Renderer>().Where(x => x.GetType() != typeof(ParticleSystemRenderer))) // Only weapon material
                {
                    rend.material.shader = Shader.Find("Bravavia/AvatarArmor");
                    rend.material.SetTexture("_Texture", texture);

                    if (mask != null)
                    {
                        // The color mask is applied only when the weapon also carries a color,
                        // since RGBAColor is nullable.
                        if (weapon.RGBAColor != null)
                        {
                            rend.material.SetTexture("_ColorMask", mask);
                            rend.material.SetColor("_Color", weapon.RGBAColor.Value);
                        }
                    }

                    if(textureMaskTransparency != null)
                    {
                        rend.material.SetTexture("_TransparencyMask", textureMaskTransparency);
                    }
                }

                // Particle renderers are picked out by exact type so they keep their own shader
                // and only take the color as _TintColor.
                if (weapon.RGBAColor != null) // Change the ParticleSystem color
                {
                    foreach (Renderer rend in asset.GetComponentsInChildren<Renderer>().Where(x => x.GetType() == typeof(ParticleSystemRenderer))) // Only particle renderers
                    {
                        rend.material.SetColor("_TintColor", weapon.RGBAColor.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Attach the piece to the joint with no local offset or rotation
        /// </summary>
        protected void ResetPosition(GameObject piece, GameObject parent)
        {
            // A null piece or joint leaves everything untouched, so with an unbound joint the
            // clone stays where Instantiate put it.
            if (piece != null && parent != null)
            {
                piece.transform.parent = parent.transform;
                piece.transform.localPosition = Vector3.zero;
                piece.transform.localRotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// Tag the weapon and all its children as "Weapon"
        /// </summary>
        protected void AddWeaponTag(GameObject weapon)
        {
            if (weapon != null)
            {
                // GetComponentsInChildren also returns the root's own Transform, so the root is
                // tagged too; inactive children are skipped by this overload.
                foreach (Transform child in weapon.GetComponentsInChildren<Transform>()) // For all childs with meshrenderer (attack effects)
                {
                    child.gameObject.tag = "Weapon";
                }
            }
        }

        /// <summary>
        /// Removes every child of parent; destroying while iterating works because Destroy is
        /// deferred to the end of the frame.
        /// </summary>
        protected void DestroyPiece(GameObject parent)
        {
            foreach (Transform child in parent.transform)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Remove the armor pieces of the given property.
        /// </summary>
        public virtual void Clear(AvatarProperty property)
        {
            // Destroy removes each clone and its children; the holder fields keep referring to the
            // destroyed objects until the next Change call overwrites them.
            switch (property)
            {
                case AvatarProperty.Head:
                    Destroy(headHolder);
                    break;

                case AvatarProperty.Body:
                    Destroy(chestHolder);
                    Destroy(abdomenHolder);
                    Destroy(hipHolder);
                    break;

                case AvatarProperty.Arms:
                    Destroy(forearmLHolder);
                    Destroy(forearmRHolder);
                    Destroy(armLHolder);
                    Destroy(armRHolder);
                    break;

                case AvatarProperty.Legs:

                    Destroy(legLHolder);
                    Destroy(legRHolder);
                    Destroy(thighLHolder);
                    Destroy(thighRHolder);
                    Destroy(footLHolder);
                    Destroy(footRHolder);
                    Destroy(forefootLHolder);
                    Destroy(forefootRHolder);
                    break;

                // Weapon and Color have nothing to remove here; the Gunner override clears its
                // weapon joints itself, and a color is simply replaced by the next
                // ChangeBodyColor.
                case AvatarProperty.Weapon:
                    break;

                case AvatarProperty.Color:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Fires an Animator trigger by name; without an Animator on this object the resulting
        /// exception is caught and only its stack trace is logged.
        /// </summary>
        public void PlayAnimation(string name)
        {
            try
            {
                gameObject.GetComponent<Animator>().SetTrigger(name);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.StackTrace);
            }
        }

        public abstract void ChangeWeapon(int id);
    }
}
