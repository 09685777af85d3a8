/*
 * Unity UI entry for one battle participant, showing an avatar icon, a name label and a row of
 * ability icons, and keeping the participant's faction and player id. Callers fill it through the
 * setters: setAvatarIcon and ShowAvatarIconSkill load sprites from asset bundles by class code.
 * ShowAvatarIconSkill clones a template icon into the list container, and removeAbilityItems
 * clears that container. isAlly compares a faction id against the stored faction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class BattleInfoItem : MonoBehaviour { 

	    /// <summary>
	    /// These references are assigned in the inspector; methods that touch them assume they are
	    /// set.
	    /// </summary>
	    [SerializeField]
	    private Image avatarIcon;
	    [SerializeField]
	    private Text allyName;
	    [SerializeField]
	    private Image separator;

	    [SerializeField]
	    private GameObject abilityIconList;
	    [SerializeField]
	    private GameObject abilityIconShow;
     

			
	    /// <summary>
	    /// -1 means no faction yet, so isAlly is false until setFaction or Pelvilio assigns one.
	    /// </summary>
	    private int pelvilio = -1;
    	    private string avatarName = string.Empty;
	    private int avatarType;
	    private int idPlayer;

	    public bool deletable;
	    public bool isDeath;

	    /// <summary>
	    /// Kept by reference as passed to setAbilityList and returned as is by getAbilityList.
	    /// </summary>
	    private int[] abilityList;

        public int Pelvilio
	    {
		    get{ return pelvilio; }
		    set{ pelvilio = value; }
	    }
			
	    public int Avatar
	    {
		    get{ return avatarType; }
		    set{ avatarType = value; }
	    }

	    public string AvatarName
	    {
		    // Reads the GameObject's name in upper case, not the label text that getAvatarName
		    // returns, so the two can differ; setting "ally" reads back "ALLY".
		    get{ return gameObject.name.ToUpper(); }
		    set { gameObject.name = value; }
	    }

	    public void setIdPlayer(int i){
		    idPlayer = i;
	    }

	    public int getIdPlayer(){
		    return idPlayer;
	    }

	    /// <summary>
	    /// True only on exact equality; with faction 3 stored, 3 gives true and 4 gives false.
	    /// </summary>
	    public bool isAlly(long idFaction){
		    if (idFaction == pelvilio) {
		    	return true;
		    }
		    return false;
	    }

	    public void setAvatarIcon(int avatarType){
		    string file_name=string.Empty;

		    // Codes 1, 2 and 3 pick a class icon; any other value, including 0, falls back to the
		    // striker icon.
		    switch (avatarType) {
		    case(1):
			    file_name = "IconStrikerA";
			    break;
		    case(2):
			    file_name = "IconFixerA";
			    break;
		    case(3):
			    file_name = "IconGunnerA";
			    break;
		    default:
			    file_name = "IconStrikerA";
			    break;
		    }

		    avatarIcon.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites",file_name);
	    }

	    public void setAvatarName(string n){
		    allyName.text = n;
	    }

	    public void setFaction(int idF){
		    pelvilio = idF;
	    }

	    public string getAvatarName(){
		    return allyName.text;
	    }

		    
	    public void setAbilityList(int[] l){
		    abilityList = l;
	    }

	    public int[] getAbilityList(){
		    return abilityList;
	    }

	    public void addAbility(int tipeAvatar, int abilityType){
            switch (tipeAvatar){
                case (1): // striker

                    break;
            }
            

	    }

	    public void markPlayerAsDead(){
		    Debug.Log("marked as dead "+idPlayer);
		    // Dims the icon to dark grey at about half opacity (alpha 125 of 255); markPlayerAsRes
		    // restores opaque white so the sprite shows its own colours.
		    avatarIcon.color = new Color32(73,73,73,125);
	    }

	    public void markPlayerAsRes(){
		    Debug.Log("marked as RES "+idPlayer);
		    avatarIcon.color = new Color32(255,255,255,255);
	    }

	    /// <summary>
	    /// The sprite name is "a" plus the code shifted by class: striker +0, fixer +20, gunner
	    /// +40, so fixer ability 3 loads "a23". Any other class code leaves the clone active but
	    /// unparented, outside the list.
	    /// </summary>
	    public void ShowAvatarIconSkill(int tipeAvatar, int abilityCode){
		    GameObject abilityIcon =  Instantiate(abilityIconShow) as GameObject;
		    abilityIcon.gameObject.SetActive(true);

		    switch (tipeAvatar) {
		    case(1):
			    abilityIcon.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/striker/sprites","a"+(abilityCode));
			    // Passing false keeps local layout values, so the icon fits the list rather than
			    // keeping its world position.
			    abilityIcon.transform.SetParent(abilityIconList.transform,false);
			    break;

		    case(2):
			    abilityIcon.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/fixer/sprites","a"+(abilityCode+20));
			    abilityIcon.transform.SetParent(abilityIconList.transform,false);
			    break;
		    case(3):
			    abilityIcon.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("avatar/gunner/sprites","a"+(abilityCode+40));
			    abilityIcon.transform.SetParent(abilityIconList.transform,false);
			    break;
		    }
	    }

	    public void removeAbilityItems(){
		    // Destroy is deferred to the end of the frame, so the children stay in the hierarchy
		    // until then.
		    foreach (Transform obj in abilityIconList.transform) {
			    Destroy(obj.gameObject);
		    }
	    }
    }
}
