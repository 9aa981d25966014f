/*
 * Buys shop items through the game server and applies the results to the local user profile.
 * PurchaseShopItem picks a coroutine by item type; each one sends a purchase request, waits for
 * it, and then either reports failure through onPurchaseShopItemFinish or updates the profile,
 * saves it and reports success. Boxes are opened with a second request after purchase, gold items
 * are consumed with a second request and credited locally, and packs are handed to IAPManager.
 * StartOpenFreeBox opens a free box, claims the mail it returns and raises onOpenFreeBoxFinish.
 * Around each profile update from server items, two unlock listeners are registered briefly so
 * that newly unlocked ids are collected into UIDialogNewUnlocked's lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dobble;
using Dobble.Net;
using System.Text;
using UnityEngine.Events;

/// <summary>
/// Every purchase flow runs through this component's StartCoroutine, so Unity stops all of them if
/// this object is disabled or destroyed partway through a request.
/// </summary>
public class PurchaseManager : MonoSingleton<PurchaseManager>
{
        /// <summary>
        /// Raised when a purchase ends. The arguments are success, a message, the item, and the
        /// reward list. The list is null on every failure path, empty for card purchases, and
        /// filled for box and gold purchases. Pack purchases do not raise it on success here.
        /// </summary>
        public event Callback<bool, string, ShopItem, List<ItemInfo>> onPurchaseShopItemFinish;
        
        /// <summary>
        /// Raised with the claimed mail only after a free box has been opened and its attachments
        /// have been applied to the profile.
        /// </summary>
        public event Callback<MailInfo> onOpenFreeBoxFinish;


        /// <summary>
        /// Starts the coroutine for the item and returns before the result arrives, so callers must
        /// learn the outcome from onPurchaseShopItemFinish. packData is used only for PACKER items.
        /// </summary>
        public void PurchaseShopItem(ShopItem item, ShopPackData packData = null)
        {
                // A null item is reported at once as a failure, with a plain non-localized message
                // and a null item.
                if (item == null)
                {
                        if (onPurchaseShopItemFinish != null)
                        {
                                onPurchaseShopItemFinish(false, "item is null", item, null);
                        }
    
                        return;
                }
                // Card types share one flow. Box, gold and pack each have their own flow. Any type
                // not listed falls through without a callback.
                switch (item.itemType)
                {
                        case ShopItem.EItemType.DOBBLECARD:
                        case ShopItem.EItemType.POWERCARD:
                                StartCoroutine(StartPurchaseCardItem(item));
                                break;
                        case ShopItem.EItemType.BOX:
                                StartCoroutine(StartPurchaseBoxItem(item));
                                break;
                        // GEM items start no request here and raise no callback.
                        case ShopItem.EItemType.GEM:
                                break;
                        case ShopItem.EItemType.GOLD:
                                // For an activity gold item, the id sent to the server becomes
                                // stableid plus "_" plus the current gold activity item id. The
                                // shop item itself is changed, and PurchaseNormalItemProcess
                                // resets it to stableid after a successful purchase.
                                item.id = item.isActivity ? item.stableid + "_" + ShopDataManager.instance._currentGoldActivityItem.id : item.id;
                                StartCoroutine(StartPurchaseNormalItem(item));
                                break;
                        case ShopItem.EItemType.PACKER:
                                StartCoroutine(StartPurchasePacker(item,packData));
                                break;
                }
        }

        /// <summary>
        /// Buys cards in a single request and applies the returned items and inventory directly.
        /// Nothing is opened or consumed afterwards. There is no local balance check before the
        /// request.
        /// </summary>
        private IEnumerator StartPurchaseCardItem(ShopItem shopItem)
        {
                PurchaseCardParameter param = new PurchaseCardParameter();
                param.itemId = shopItem.id;
                // costNum is truncated to an int for both the request price and the local gold
                // deduction.
                param.price = (int)shopItem.costNum;
                param.num = shopItem.num;
                LoadingManager.instance.ShowLoading();
                LoadingManager.instance.message = LocalizationManager.Get("LOC_LOADING");
                var cardResult = NetworkManager.instance.SendMessage<IPurchaseCardAPI, PurchaseCardParameter, PurchaseCardResult>(param, null, null);
                yield return StartCoroutine(cardResult);
                // On failure the callback is raised before the loading screen is hidden, so
                // handlers run while it is still shown.
                if (cardResult.hasError)
                {
                        Debug.Log(string.Format("<color=red>purchase item failed!</color>"));
                        if (onPurchaseShopItemFinish != null)
                        {
                                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_PURCHASE_ITEMFAIL"), shopItem, null);
                        }
                        LoadingManager.instance.HideLoading();
                        yield break;

                }

                // Gold is deducted locally only for gold-priced cards. Any other currency is left
                // to the profile update below.
                LoadingManager.instance.HideLoading();
                if (shopItem.costType == ShopItem.ECostType.GOLD)
                UserProfile.current.gameInfo.gold -= (int)shopItem.costNum;
                // These listeners catch unlock events raised by the profile updates that follow.
                // After saving, they stay registered for one more frame, then are removed, so
                // unlocks are only collected during purchase handling.
                EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
                EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);
                UserProfileManager.instance.UpdateItems(cardResult.result.items);
                UserProfileManager.instance.UpdateInventory(cardResult.result.inventoryItems);
                UserProfileManager.instance.Save();
                yield return null;
                EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
                EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);
                // Refreshes the battle card configuration after the profile holds the new cards.
                DobbleInBattle.instance.dobbleDataManager.UpdateConfig();
      
                // Lowers the remaining purchase allowance of each available card whose cardID
                // matches the item's stableid. For example, an allowance of 5 and a purchase of 2
                // leaves 3.
                foreach (var cardItem in ShopDataManager.instance.shopCardBoxData.listAvailableCard)
                {
                        if (cardItem.cardID == shopItem.stableid)
                        {
                                cardItem.leftPurchaseCount -= shopItem.num;
                        }
                }

                if (onPurchaseShopItemFinish != null)
                {
                        // Card purchases report success with an empty list, so listeners get no
                        // per-item reward detail.
                        var items = new List<ItemInfo>();
                        onPurchaseShopItemFinish(true, LocalizationManager.Get("LOC_PURCHASE_ITEMSUC"), shopItem, items);
                }

                Debug.Log(string.Format("<color=green>purchase item success!</color>"));
        }

        /// <summary>
        /// Wraps the box flow in the loading screen. Every early exit in PurchaseBoxItemProcess
        /// still returns here, so the screen is hidden on failure as well.
        /// </summary>
        private IEnumerator StartPurchaseBoxItem(ShopItem item)
        {
                LoadingManager.instance.ShowLoading();
                yield return StartCoroutine(PurchaseBoxItemProcess(item));
                LoadingManager.instance.HideLoading();
        }

        /// <summary>
        /// Buys a box, then opens the first purchased item with a second request. The returned
        /// rewards are reshaped for display and the profile is updated. A failure at either request
        /// raises the callback with a different message and stops without the later steps.
        /// </summary>
        private IEnumerator PurchaseBoxItemProcess(ShopItem shopItem)
        {
                // Times the whole flow. The time is logged only on the success path, because every
                // failure exits before the watch stops.
                System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                watch.Reset();
                watch.Start();

                // Gem-priced boxes are checked against the local gem count first, so a short
                // balance never reaches the server.
                if (shopItem.costType == ShopItem.ECostType.GEM && UserProfile.current.gameInfo.gem < shopItem.costNum)
                {
                        if (onPurchaseShopItemFinish != null)
                        onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_NOTENOUGHGEM"), shopItem, null);
                        yield break;
                }

                PurchaseItemParameter ipParam = new PurchaseItemParameter();
                // Currency is set only for gem prices. Otherwise the parameter keeps its default.
                if (shopItem.costType == ShopItem.ECostType.GEM)
                {
                        ipParam.currency = ItemType.Gem;
                }
                ipParam.itemId = shopItem.id;
                ipParam.price = (int)shopItem.costNum;
                ipParam.shopID = shopItem.shopId;

                var ipResult = NetworkManager.instance.SendMessage<IPurchaseItemAPI, PurchaseItemParameter, PurchaseItemResult>(ipParam, null, null);
                yield return StartCoroutine(ipResult);
                if (ipResult.hasError)
                {
                        Debug.Log(string.Format("<color=red>purchase item failed!</color>"));
                        if (onPurchaseShopItemFinish != null)
                        {
                                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_PURCHASE_ITEMFAIL"), shopItem, null);
                        }
                        yield break;
                }
                // Gems are deducted locally and the spend is tracked only after the server has
                // accepted the purchase.
                if (shopItem.costType == ShopItem.ECostType.GEM)
                {
                        UserProfileManager.instance.ModifyGem(-(int)shopItem.costNum);
                        AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.AddGemSpent, (int)shopItem.costNum);
                        AnalyticsLogger.instance.StartCoroutine(AnalyticsLogger.instance.StartSyncLtdHeader());
                }
                UserProfileManager.instance.UpdateInventory(ipResult.result.items);
                UserProfileManager.instance.Save();
                Debug.Log(string.Format("<color=green>purchase item success!</color>"));

                // Only the first purchased item is opened. An empty item list would throw here.
                OpenRewardBoxParameter obParam = new OpenRewardBoxParameter();
                obParam.uid = ipResult.result.items[0].uid;
                obParam.id = ipResult.result.items[0].id;

                var obAsync = NetworkManager.instance.SendMessage<IOpenRewardBoxAPI, OpenRewardBoxParameter, OpenRewardBoxResult>(obParam, null, null);
                yield return StartCoroutine(obAsync);
                if (obAsync.hasError)
                {
                        Debug.Log(string.Format("<color=red>open box failed!</color>"));
                        if (onPurchaseShopItemFinish != null)
                        {
                                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_OPENBOXFAIL"), shopItem, null);
                        }
                        yield break;
                }
                Debug.Log(string.Format("<color=green>open box success!</color>"));

                var items = new List<ItemInfo>();
                // The list built here is what listeners receive. It is not what is written to the
                // profile, which uses the raw result below.
                items.AddRange(obAsync.result.rewardItems);

                int goldnum = 0;
                // Computes gold gained as the gold total in the result minus the profile's gold,
                // read before UpdateItems applies this result. For example, 650 returned against
                // 500 held gives 150. If there are several gold entries, the last one wins.
                foreach (ItemInfo item in obAsync.result.items)//得到sc的数量
                {
                       if( item.type == ItemType.Gold)
                        {
                                goldnum = item.count - UserProfile.current.gameInfo.gold;
                                       
                       }
                        
                }
                // Walks backwards so that removing entries does not skip the next one.
                for (int i = items.Count - 1; i >=0; i--)
                {
                        if (items[i].id.ToLower().StartsWith("gacha_gold"))//去除掉所有的sc
                        {
                                items.Remove(items[i]);
                         
                                // The first removed gacha gold entry is replaced by one "SC" entry
                                // carrying the whole gain, and goldnum is then zeroed so later
                                // matches are only removed. With a gain of 150 and two gacha gold
                                // rewards, one SC entry of 150 remains. With no positive gain, all
                                // of them are dropped.
                                if (goldnum > 0 )
                                {
                                        var scItem = new ItemInfo();
                                        scItem.id = "SC";
                                        scItem.type = ItemType.Gold;
                                        scItem.count = goldnum;
                                        items.Add(scItem);
                                        goldnum = 0;
                                }
                               
                        }
                      

                       
                }

                // Same one-frame unlock collection as in the card flow, this time around the
                // opened box's items and inventory.
                EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
                EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);
               
                UserProfileManager.instance.UpdateItems(obAsync.result.items);
                UserProfileManager.instance.UpdateInventory(obAsync.result.inventoryItems);
                UserProfileManager.instance.Save();
                yield return null;
                EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
                EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);
                Debug.Log(string.Format("<color=green>get mail attachments success"));

                watch.Stop();
                Debugger.Log(string.Format("w: {0} seconds", watch.Elapsed.TotalSeconds));

                // The screen type, the analytics screen log and the spend sound all happen only
                // when a listener is subscribed. Without one, a successful box purchase logs none
                // of them.
                if (onPurchaseShopItemFinish != null)
                {
                    UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX;
                    AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_BUY_BOX, AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.ENavActionType.PURCHASE_COMPLETE, AnalyticsLogger.EScreenContextType.NA);
                    AudioManager.Instance.PlaySFX("SFX_SPEND");
                    onPurchaseShopItemFinish(true, LocalizationManager.Get("LOC_PURCHASE_ITEMSUC"), shopItem, items);
                }
        }
  
        /// <summary>
        /// Wraps the gold flow in the loading screen, which is hidden after the process ends on any
        /// path.
        /// </summary>
        private IEnumerator StartPurchaseNormalItem(ShopItem item)
        {
                LoadingManager.instance.ShowLoading();
                yield return StartCoroutine(PurchaseNormalItemProcess(item));
                LoadingManager.instance.HideLoading();
        }
        /// <summary>
        /// Buys the item, consumes one unit of it on the server, and credits the profile locally
        /// with the item's drop id and amount. The item is consumed through the API object directly
        /// rather than through NetworkManager.
        /// </summary>
        private IEnumerator PurchaseNormalItemProcess(ShopItem shopItem)
        {
                if (shopItem.costType == ShopItem.ECostType.GEM && UserProfile.current.gameInfo.gem < shopItem.costNum)
                {
                        if (onPurchaseShopItemFinish != null)
                        onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_NOTENOUGHGEM"), shopItem, null);
                        yield break;
                }

                PurchaseItemParameter ipParam = new PurchaseItemParameter();
                if (shopItem.costType == ShopItem.ECostType.GEM)
                {
                        ipParam.currency = ItemType.Gem;
                }
                ipParam.itemId = shopItem.id;
                ipParam.price = (int)shopItem.costNum;
                ipParam.shopID = shopItem.shopId;

                var ipResult = NetworkManager.instance.SendMessage<IPurchaseItemAPI, PurchaseItemParameter, PurchaseItemResult>(ipParam, null);
                yield return StartCoroutine(ipResult);
                if (ipResult.hasError)
                {
                        Debug.Log(string.Format("<color=red>purchase item failed!</color>"));
                        if (onPurchaseShopItemFinish != null)
                        {
                                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_PURCHASE_ITEMFAIL"), shopItem, null);
                        }
                        yield break;

                }
                if (shopItem.costType == ShopItem.ECostType.GEM)
                {
                        UserProfileManager.instance.ModifyGem(-(int)shopItem.costNum);
                        AnalyticsLogger.instance.headerProperties.UpdateEvent(ETrackEvent.AddGemSpent, (int)shopItem.costNum);
                        AnalyticsLogger.instance.StartCoroutine(AnalyticsLogger.instance.StartSyncLtdHeader());
                }
                UserProfileManager.instance.UpdateInventory(ipResult.result.items);
                UserProfileManager.instance.Save();
                Debug.Log(string.Format("<color=green>purchase item success!</color>"));

                // Restores the stable id after the purchase. If this point is not reached, an
                // activity id set by PurchaseShopItem stays on the item.
                shopItem.id = shopItem.stableid;
                
                var items = new List<ItemInfo>();
                IConsumeItemAPI ciApi = NetAPI.GetAPI<IConsumeItemAPI>();
                ConsumeItemParameter ciParam = new ConsumeItemParameter();
                ciParam.uid = ipResult.result.items[0].uid;
                ciParam.id = ipResult.result.items[0].id;
                // Exactly one unit of the first purchased item is consumed, regardless of
                // shopItem.num.
                ciParam.count = 1;

                var ciResult = ciApi.Execute(ciParam);
                yield return StartCoroutine(ciResult);
                if (ciResult.hasError)
                {
                        Debug.Log(string.Format("<color=red>consume item failed!</color>"));
                        if (onPurchaseShopItemFinish != null)
                        {
                                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_PURCHASE_ITEMFAIL"), shopItem, null);
                        }
                        yield break;
                }
                
                // The credited item is built locally rather than taken from the consume result.
                // Its type is derived from dropId.
                ItemInfo item = new ItemInfo();
                item.id = shopItem.dropId;
                int tempNum;
                // Activity purchases add the promotion bonus. For example, num 100 plus
                // promotionNum 20 credits 120.
                if (shopItem.isActivity)
                {
                    tempNum = shopItem.num + shopItem.promotionNum;
                    // Recorded without waiting and with zero revenue. Its failure does not affect
                    // this purchase.
                    StartCoroutine(SavePromotionPurchaseData(0, shopItem.isActivity, shopItem.ActivityId));
                }
                else
                {
                    tempNum = shopItem.num;
                }
                item.count = tempNum;
                item.type = ItemTypeUtilty.GetType(item.id);

                items.Add(item);

                // Applies the locally built credit and saves it before listeners hear about the
                // success.
                UserProfileManager.instance.ModifyItems(items);
                UserProfileManager.instance.Save();
                Debug.Log(string.Format("<color=green>consume item success!</color>"));

                if (onPurchaseShopItemFinish != null)
                {
                        AudioManager.Instance.PlaySFX("SFX_SPEND");
                        onPurchaseShopItemFinish(true, LocalizationManager.Get("LOC_PURCHASE_ITEMSUC"), shopItem, items);
                }
                // Recomputes the activity flag from the time left until dtEnd, so an expired
                // promotion no longer applies to the next purchase of this item.
                shopItem.isActivity = TimeManager.instance.RemainingSeconds(shopItem.dtEnd) > 0 ? true : false;
        }

        /// <summary>
        /// Reports a promotion purchase to the server. The activity id is sent only for activity
        /// purchases, and a failure is only logged.
        /// </summary>
        private IEnumerator SavePromotionPurchaseData(int revenue, bool isActivity, string activityID = "0")
        {
                FinishIAPPurchaseParameter finishPurchaseParam = new FinishIAPPurchaseParameter();
                finishPurchaseParam.revenue = revenue;
                if (isActivity) finishPurchaseParam.activity_id = activityID;
                var purchaseResult = NetworkManager.instance.SendMessage<IFinishIAPPurchaseAPI, FinishIAPPurchaseParameter, FinishIAPPurchaseResult>(finishPurchaseParam, null);
                yield return StartCoroutine(purchaseResult);
                if (purchaseResult.hasError)
                {
                        Debug.Log(string.Format("<color=red>FinishGoldPurchase failed with error: {0}</color>", purchaseResult.error.message));
                        yield break;
                }
                Debug.Log(string.Format("<color=yelow>FinishGoldPurchase success</color>"));
        }

        /// <summary>
        /// Public coroutine that callers must run themselves. It opens the free box, copies the new
        /// free-box counters into the shop data, and then waits for the returned mail to be
        /// claimed. On failure it only logs, so onOpenFreeBoxFinish is never raised.
        /// </summary>
        public IEnumerator StartOpenFreeBox()
        {
                OpenFreeBoxParameter freeBoxparam = new OpenFreeBoxParameter();
                var openFreeBoxResult = NetworkManager.instance.SendMessage<IOpenFreeBoxAPI, OpenFreeBoxParameter, OpenFreeBoxResult>(freeBoxparam, null);
                yield return StartCoroutine(openFreeBoxResult);
                if (openFreeBoxResult.hasError)
                {
                        Debugger.Log(string.Format("<color=red>Open free box failed with error: {0}</color>", openFreeBoxResult.error.message));
                        yield break;
                }
                var freeBoxResult = openFreeBoxResult.result;

                // The counters are stored before the mail is claimed, so they are updated even if
                // claiming fails.
                ShopDataManager.instance.shopCardBoxData.freeBoxAvailableNum = freeBoxResult.freeBoxAvailableNum;
                ShopDataManager.instance.shopCardBoxData.freeBoxRemainingSeconds = freeBoxResult.freeBoxRemainingSeconds;
                ShopDataManager.instance.shopCardBoxData.twoFreeBoxAvailableTimeStampMilliseconds = freeBoxResult.twoFreeBoxAvailableTimeStampMilliseconds;

                yield return StartCoroutine(RunGetMailAttachMent(freeBoxResult.mail));


                yield return null;



        }

        /// <summary>
        /// Claims the attachments of a single mail and applies them to the profile, using the same
        /// one-frame unlock collection. It then logs the inventory and raises onOpenFreeBoxFinish.
        /// </summary>
        IEnumerator RunGetMailAttachMent(MailInfo mailInfo)
        {
                var getMailAttachmentParam = new GetMailAttachmentsParameter();
                getMailAttachmentParam.mailIds.Add(mailInfo.uniqueKey);
                var getMailAttachmentResult = NetworkManager.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(getMailAttachmentParam, null);
                yield return StartCoroutine(getMailAttachmentResult);
                // A claim failure is only logged and raises no event.
                if (getMailAttachmentResult.hasError)
                {
                        Debugger.Log(string.Format("<color=green>get reward fail!!!</color>"));
                        yield break;
                }

                EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
                EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);
                UserProfileManager.instance.UpdateItems(getMailAttachmentResult.result.items);
                UserProfileManager.instance.UpdateInventory(getMailAttachmentResult.result.inventoryItems);
                UserProfileManager.instance.Save();
                yield return null;
                EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
                EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);
                Debugger.Log(string.Format("<color=green>get reward success</color>"));

                // Builds a debug line of id, "X" and count for each inventory item. For example,
                // id a with count 3 gives "aX3 ".
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < getMailAttachmentResult.result.inventoryItems.Count; i++)
                {
                        sb.Append(getMailAttachmentResult.result.inventoryItems[i].id);
                        sb.Append("X");
                        sb.Append(getMailAttachmentResult.result.inventoryItems[i].count);
                        sb.Append(" ");
                }

                Debugger.Log(sb.ToString());


                // Raised only after a successful claim, with the mail that was passed in.
                if (onOpenFreeBoxFinish != null)
                {
                        onOpenFreeBoxFinish(mailInfo);
                }

        }

        /// <summary>
        /// Shows the loading screen but does not hide it after the process. The failure path hides
        /// it itself, and the success path leaves it to IAPManager.
        /// </summary>
        private IEnumerator StartPurchasePacker(ShopItem item,ShopPackData packData)
        {
                LoadingManager.instance.message = LocalizationManager.Get("LOC_LOADING");
                LoadingManager.instance.ShowLoading();
                yield return StartCoroutine(PurchasePackerProcess(item,packData));
 
        }

        /// <summary>
        /// Buys a pack with gold or gem as the currency. On success, delivery of the contents is
        /// passed to IAPManager.BuyPackerSuccess rather than handled here. No local balance check
        /// or deduction happens in this method.
        /// </summary>
        private IEnumerator PurchasePackerProcess(ShopItem shopItem, ShopPackData packData)
        {
                PurchaseItemParameter ipParam = new PurchaseItemParameter();
                // Gold and gem map to their currencies. Any other cost type leaves the parameter's
                // default.
                if (shopItem.costType == ShopItem.ECostType.GOLD)
                {
                        ipParam.currency = ItemType.Gold;
                }
                else if (shopItem.costType == ShopItem.ECostType.GEM)
                {
                        ipParam.currency = ItemType.Gem;
                }
                ipParam.itemId = shopItem.id;
                ipParam.price = (int)shopItem.costNum;
                ipParam.shopID = shopItem.shopId;

                var ipResult = NetworkManager.instance.SendMessage<IPurchaseItemAPI, PurchaseItemParameter, PurchaseItemResult>(ipParam, null);
                yield return StartCoroutine(ipResult);
                // On failure the callback runs first, and then the loading screen is hidden.
                if (ipResult.hasError)
                {
                        Debug.Log(string.Format("<color=red>purchase pack failed!</color>"));
                        if (onPurchaseShopItemFinish != null)
                        {
                                onPurchaseShopItemFinish(false, LocalizationManager.Get("LOC_PURCHASE_ITEMFAIL"), shopItem, null);
                        }
                        LoadingManager.instance.HideLoading();
                        yield break;
                }
                Debug.Log(string.Format("<color=yellow>purchase item success!</color>"));

                // No success callback is raised here. Any notification after the pack is delivered
                // comes from IAPManager.
                IAPManager.instance.BuyPackerSuccess(shopItem, packData);
        }


        /// <summary>
        /// Adds the unlocked id to the new-dobbles list only if it is not already there, so
        /// repeated events leave one entry. The event value is cast to string.
        /// </summary>
        private void OnDobbleUnlocked(EventBase eb)
        {
                if (!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
                        UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
        }

        /// <summary>
        /// Same as OnDobbleUnlocked, but for the new-powers list.
        /// </summary>
        private void OnPowerUnlocked(EventBase eb)
        {
                if (!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue))
                        UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
        }


}
