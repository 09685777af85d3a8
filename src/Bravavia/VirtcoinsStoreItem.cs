/*
 * Fills a store row's name and price from a Unity IAP product's localized metadata.
 */
using System.Text.RegularExpressions;
using UnityEngine.Purchasing;

namespace Bravavia
{
    //Represents a store item to visualize inside the Virtcoins SFSLobby.
    public class VirtcoinsStoreItem : StoreItem
    {
        protected override void InitializeItem(ShopPremium controller, Product item)
        {
            ProductMetadata productMetada = item.metadata;

            string name = productMetada.localizedTitle;
            // The greedy pattern removes everything from the first "(" to the last ")" on the
            // line, so "100 Coins (Store)" becomes "100 Coins " with its trailing space kept.
            name = Regex.Replace(name, @"(\(.*\))", string.Empty);

            nameText.text = name;
            priceText.text = productMetada.localizedPriceString;
        }
    }

}
