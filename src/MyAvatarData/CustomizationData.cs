/*
 * Holds one avatar's customization as plain public fields: type, bravavia, level, name, dron, the
 * armo_, weap_, weco_ and boco_ identifiers, and a range. A single constructor fills all of them.
 */
namespace MyAvatarData {
    public class CustomizationData {

        #region Variables

        public int AvatarType;
        public int bravavia;
        public int nivelAvatar;
        public string avatarName;
        public int dron;

        public int armo_id_cabeza;
        public int armo_id_torso;
        public int armo_id_brazos;
        public int armo_id_pies;
        public int weap_id;
        public int weco_id;
        public int boco_id;

        public float range;
        #endregion

        #region Constructor
        /// <summary>
        /// Copies each argument into the field with the same name, except name, which goes to
        /// avatarName. Nothing is checked, so zero or negative ids and a null name are stored as
        /// given.
        /// </summary>
        public CustomizationData(int AvatarType, int bravavia, int nivelAvatar, string name, int dron,
    int armo_id_cabeza, int armo_id_torso, int armo_id_brazos,
    int armo_id_pies, int weap_id, int weco_id, int boco_id, float range) {
            this.AvatarType = AvatarType;
            this.bravavia = bravavia;
            this.nivelAvatar = nivelAvatar;
            this.avatarName = name;
            this.dron = dron;

            this.armo_id_cabeza = armo_id_cabeza;
            this.armo_id_torso = armo_id_torso;
            this.armo_id_brazos = armo_id_brazos;
            this.armo_id_pies = armo_id_pies;
            this.weap_id = weap_id;
            this.weco_id = weco_id;
            this.boco_id = boco_id;

            this.range = range;
        }
        #endregion
    }
}
