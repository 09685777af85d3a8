using Sfs2X.Core;
using Sfs2X.Entities.Data;

namespace Bravavia
{
    /// <summary>
    /// A shop screen that sells through store_buy_item: the subclass names the item chosen and
    /// what a purchase gives the player; a refusal shows the server's error.
    /// </summary>
    public abstract class Shop : Screen
    {
        // The store item type (itid) of what the shop sells.
        protected abstract int ItemType { get; }

        protected abstract int ItemId { get; }

        protected abstract void OnBought(ISFSObject data);

        protected void Buy()
        {
            ISFSObject parameters = new SFSObject();
            parameters.PutInt("iid", ItemId);
            parameters.PutInt("itid", ItemType);
            SendExtensionRequest("store_buy_item", parameters, "Menu");
            ScreenManager.ShowSpinner();
        }

        public override void OnExtensionResponse(BaseEvent evt)
        {
            ISFSObject data = (SFSObject)evt.Params["params"];
            if ((string)evt.Params["cmd"] != "store_buy_item") return;
            ScreenManager.HideSpinner();
            if (data.GetBool("resp"))
            {
                OnBought(data);
                SoundGUIManager.Instance.purchasedItem();
            }
            else
            {
                SoundGUIManager.Instance.playErrorButtonAudio();
                new PopUp.Builder(PopUpType.OneButton, "PopUp").BuildGenericOneButtonPopUp(MLManager.GetString(data.GetInt("er")));
            }
        }
    }
}
