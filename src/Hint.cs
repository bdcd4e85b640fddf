/*
 * Builds the display data for one hint panel from one of three sources: a shop item, a plain title
 * and body pair, or a JSON node from backend data. Text fields pass through LM.Localize as they
 * are set. Item hints add a stat comparison and an icon rectangle. JSON hints may add two option
 * labels, a Blingonite amount and, for a few types, an item found by special requirement.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class Hint
{
    public enum Type
    {
        Message,
        Item,           //  The hint is for an item that the player can buy
        VideoAd,        //  If we have enough special ammo, offer to play a video ad to gain some reward
        SignInFacebook, //  Hint to sign-in to facebook        
        LikeOnFacebook, //  Hint to like us on facebook
        RateApp,        //  Hint to rate the app
        PostOnFacebook, //  Hint to post something to facebook
        TiredOfAds,     //  You can go ad-free by buying intro pack!
        FreeStuff,      //  You can earn Free stuff by inviting your friends on Facebook
    }

    static string GenericHeader = "Psst... Try this!";

    public string Header { get; private set; }
    public string Title { get; private set; }
    public string Body { get; private set; }
    public string StatComparison { get; private set; }
    public string Option0 { get; private set; }
    public string Option1 { get; private set; }
    public string SpecialItemSlot { get; private set; }
    public Type HintType { get; private set; }
    public int Blingonite { get; private set; }
    public Texture2D IconTexture { get; private set; }
    public Rect TexCoords { get; private set; }

    /// <summary>
    /// Null for message hints and for JSON hints whose type links no item; only the item
    /// constructor and the VideoAd, SignInFacebook and LikeOnFacebook JSON types fill it.
    /// </summary>
    public ItemData Item;

    public Hint(ItemData inItem)
    {
        Item = inItem;
        Title = LM.Localize(Item.Name);

        // An override text replaces the slot's generic hint and skips the stat comparison
        // entirely, leaving StatComparison null rather than empty.
        if (string.IsNullOrEmpty(inItem.HintTextOverride))
        {
            ItemSlotInfo slotInfo = ItemManager.Instance.GetItemSlotInfo(inItem.ItemSlotType);
            Body = LM.Localize(slotInfo.Hint);
            StatComparison = string.Empty;
            switch (slotInfo.ItemSlotBehavior)
            {
                case ItemSlotBehavior.SingleEquipped:
                    // Single-slot items are compared against what is worn now; with nothing
                    // equipped there is no baseline and the comparison stays empty.
                    ItemData _equippedItem = PersistentPlayerData.Instance.GetEquippedItem(Item.ItemSlotType);
                    if (_equippedItem != null)
                    {
                        ItemStats nextLevelStats = ItemUtils.GetStatsForNextOrMaxLevel(Item);
                        ItemStats currentLevelStats = ItemUtils.GetStatsForCurrentLevel(_equippedItem);
                        StatComparison = ItemStatDescriptionBuilder.GetStatDescription(nextLevelStats, currentLevelStats);
                    }
                    break;
                // For slots where items are always equipped, the item is compared with its own
                // current level, so the text shows what the next upgrade adds.
                case ItemSlotBehavior.MultiEquippedAlways:
                    ItemStats nextMaxLevel = ItemUtils.GetStatsForNextOrMaxLevel(Item);
                    ItemStats currentLevel = ItemUtils.GetStatsForCurrentLevel(Item);
                    StatComparison = ItemStatDescriptionBuilder.GetStatDescription(nextMaxLevel, currentLevel);
                    break;
            }
        }
        else
        {
            Body = LM.Localize(inItem.HintTextOverride);
            if (inItem.CurrencyBonusOnPurchase != null)
            {
                // The override text is a format string: {0} takes the Hard bonus and {1} the Rez
                // bonus, so a bonus of Hard 50 and Rez 3 turns "{0} and {1}" into "50 and 3".
                Body = string.Format(Body, inItem.CurrencyBonusOnPurchase[CurrencyType.Hard], inItem.CurrencyBonusOnPurchase[CurrencyType.Rez]);
            }
        }

        Header = LM.Localize(GenericHeader);
        HintType = Type.Item;
        // A zero width marks an unset rectangle; IconTexture then stays null and the full 0..1 UV
        // range is used.
        if (inItem.SheetTexCoords.width == 0)
        {
            //  No hint icon is specified, default to the whole picture
            TexCoords = new Rect(0, 0, 1, 1);
        }
        else
        {
            // The icon comes from the slot's shared picture sheet, cropped by the item's own
            // coordinates.
            IconTexture = ItemManager.Instance.GetItemSlotInfo(inItem.ItemSlotType).PictureSheet;
            TexCoords = inItem.SheetTexCoords;
        }
    }

    public Hint(string inTitle, string inBody, string inSpecialItemSlot)
    {
        Title = LM.Localize(inTitle);
        Body = LM.Localize(inBody);
        SpecialItemSlot = inSpecialItemSlot;
        Header = LM.Localize(GenericHeader);
        Item = null;
        HintType = Type.Message;
    }

    public Hint(JSONClass inNode)
    {
        string titleString;
        // titleString is reused as the out target for every key, so each TryGetValue call
        // overwrites the previous value.
        inNode.TryGetValue("Title", out titleString);
        Title = LM.Localize(titleString);

        inNode.TryGetValue("Body", out titleString);
        Body = LM.Localize(titleString);

        inNode.TryGetValue("SpecialItemSlot", out titleString);
        SpecialItemSlot = titleString;

        inNode.TryGetValue("Header", out titleString);
        Header = LM.Localize(string.IsNullOrEmpty(titleString) ? GenericHeader : titleString);

        inNode.TryGetValue("Option0", out titleString);
        Option0 = LM.Localize(titleString);

        inNode.TryGetValue("Option1", out titleString);
        Option1 = LM.Localize(titleString);
        if (inNode.TryGetValue("HintType", out titleString))
        {
            // Enum.Parse throws an ArgumentException when the text names no Type member, so an
            // unknown type in the data fails construction.
            HintType = (Type)Enum.Parse(typeof(Type), titleString);
        }
        else
        {
            HintType = Type.Message;
        }

        int blingonite = 0;
        if (inNode.TryGetValue("Blingonite", out titleString))
        {
            int.TryParse(titleString, out blingonite);
        }
        Blingonite = blingonite;

        inNode.TryGetValue("Icon", out titleString);
        TexCoords = new Rect(0f, 0f, 1f, 1f);
        // Without an Icon value the resource named HintIcon is loaded; Resources.Load returns null
        // when nothing matches, leaving IconTexture null.
        IconTexture = (Texture2D)Resources.Load(string.IsNullOrEmpty(titleString) ? "HintIcon" : titleString, typeof(Texture));

        switch (HintType)
        {
            case Type.VideoAd:
                Item = ItemManager.Instance.GetItemBySpecialRequirement(SpecialRequirement.VideoAd);
                break;
            case Type.SignInFacebook:
                Item = ItemManager.Instance.GetItemBySpecialRequirement(SpecialRequirement.SignInFacebook);
                break;
            case Type.LikeOnFacebook:
                Item = ItemManager.Instance.GetItemBySpecialRequirement(SpecialRequirement.LikeOnFacebook);
                break;
        }
    }
}
