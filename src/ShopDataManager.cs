/*
 * Loads the shop's static tables from XML, merges them with server activity and store data, and
 * builds the per-category display lists that the shop reads from public fields. At login,
 * InitIAPWhenLogin fetches the active store activity ids into the user profile. LoadXml then
 * parses every XML table once, sorts the active activities by type, and waits for in-app
 * purchasing to initialize. After that it filters items into display lists and stamps the
 * highest-priority activity of each category onto them. RefreshOffer and ResetActivityData repeat
 * the activity and display steps without reparsing any XML. Separate coroutines fetch the PlayFab
 * catalog into per-platform dictionaries, and fetch the server's card and box data from which the
 * shop badge count and the free-chest notification are derived.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;

using Debug = UnityEngine.Debug;
using Dobble.Net;

using PlayFab.ClientModels;
using PlayFab;

public class ShopDataManager : MonoSingleton<ShopDataManager> 
{
    /// <summary>
    /// Base names of XML assets. Each loader tries ResourceManager first and falls back to
    /// Resources.Load with the same name. SHOP_SALE_XML_FILENAME is also sent as the StoreId in
    /// LoadShopData.
    /// </summary>
    private const string SHOP_BOX_XML_FILENAME      = "ShopBox";
    private const string SHOP_GEM_XML_FILENAME      = "ShopGem";
    private const string SHOP_GOLD_XML_FILENAME     = "ShopGold";
    private const string SHOP_ENERGY_XML_FILENAME   = "ShopEnergy";

    private const string SHOP_BOX_MATCH_XML_FILENAME        = "ShopBoxMatch";
    private const string SHOP_SALE_XML_FILENAME             = "ShopSale";
    private const string SHOP_PACK_XML_FILENAME             = "ShopPack";
    private const string SHOP_CARD_PRICE_XML_FILENAME       = "CardSalePrice";
    private const string SHOP_SPECIAL_OFFER_TRIGGER_FILENAME = "OfferTrigger";

    public ShopActivityItem                     _currentPackActivityItem = null;
    /// <summary>
    /// Set by UpdateShopItemWithActivityData to the winning activity of each category. That method
    /// resets these three to null first, so null means no active activity of that kind.
    /// </summary>
    public ShopActivityItem                     _currentBoxActivityItem = null;
    public ShopActivityItem                     _currentGemActivityItem = null;
    public ShopActivityItem                     _currentGoldActivityItem = null;

    /// <summary>
    /// Raw item lists filled by ParseBasic, which only appends and never clears. They are therefore
    /// loaded once, behind the initialized flag in LoadXml.
    /// </summary>
    public List<ShopItem>                       BoxList         = new List<ShopItem>();
    public List<ShopItem>                       GemList         = new List<ShopItem>();
    public List<ShopItem>                       GoldList        = new List<ShopItem>();
    public List<ShopItem>                       EnergyList      = new List<ShopItem>();
    /// <summary>
    /// Lists the shop shows, rebuilt by PrepareShopDisplayItem and PrepareShopDisplayGem and then
    /// modified in place by UpdateShopItemWithActivityData.
    /// </summary>
    public List<ShopPackData>                   PackDisplayList = new List<ShopPackData>();
    public List<ShopItem>                       CardDisplayList = new List<ShopItem>();
    public List<ShopItem>                       BoxDisplayList  = new List<ShopItem>();
    public List<ShopItem>                       GemDisplayList  = new List<ShopItem>();
    public List<ShopItem>                       GoldDisplayList = new List<ShopItem>();

    /// <summary>
    /// Filled by ParsePVPArenaInfoXML. GetArenaByDuelPoint walks ids from 1 upward and treats Count
    /// as the highest id, so arena ids are expected to run 1..Count with no gaps.
    /// </summary>
    private Dictionary<int, PVPArenaInfo>       _pvpArenaInfos = new Dictionary<int, PVPArenaInfo>();    // key : arenaId

    /// <summary>
    /// Last successful result of RetrieveCardAndBoxInShop. It stays null until that succeeds, which
    /// GetLocalNotificationShopTwoFreeChestsAreReadyToOpen checks for.
    /// </summary>
    public Dobble.Net.GetShopDataResult         shopCardBoxData = null;  //from server
    /// <summary>
    /// Recomputed from zero on each successful RetrieveCardAndBoxInShop: free boxes plus unseen
    /// card flags.
    /// </summary>
    public int shopNotificationNum = 0;    //use to decide if show reddot of shop button
    public bool _isOutSideShop = false;

    /// <summary>
    /// LoadXml sets this before it starts InitIAPWhenLogin, so the nested LoadXml inside that
    /// pipeline returns without reloading.
    /// </summary>
    private bool                               initialized = false;

    /// <summary>
    /// Outer key is the BoxDetails ID text and inner key is its chapter id, e.g.
    /// ShopBoxMatch["A"][2] is the detail for ID "A" in chapter 2.
    /// </summary>
    public Dictionary<string, Dictionary<int, ShopBoxDetail>> ShopBoxMatch = new Dictionary<string, Dictionary<int, ShopBoxDetail>>();

    /// <summary>
    /// Every Sale entry from the ShopSale XML, keyed by UniqueId. Server activity ids not found
    /// here are skipped by PrepareShopActivityData.
    /// </summary>
    public Dictionary<string, ShopActivityItem> ShopActivityDic             = new Dictionary<string, ShopActivityItem>();
    public List<ShopActivityItem>               PackActivityList            = new List<ShopActivityItem>();
    public List<ShopActivityItem>               BoxActivityList             = new List<ShopActivityItem>();
    public List<ShopActivityItem>               GemActivityList             = new List<ShopActivityItem>();
    /// <summary>
    /// GemActivityList is rebuilt as these add-number entries followed by the reduce-price entries.
    /// </summary>
    public List<ShopActivityItem>               GemAddActivityList          = new List<ShopActivityItem>();
    public List<ShopActivityItem>               GemReduceActivityList       = new List<ShopActivityItem>();
    public List<ShopActivityItem>               GoldActivityList            = new List<ShopActivityItem>();

    /// <summary>
    /// Keyed by catalog ItemId and rebuilt by LoadCatalogItemsFromServer. appleCatalogItemDic and
    /// gooaleCatalogItemDic collect both gem and energy items whose custom data names that
    /// platform's product id.
    /// </summary>
    public Dictionary<string, CatalogItem>      GemCatalogItemDic           = new Dictionary<string, CatalogItem>();
    public Dictionary<string, CatalogItem>      appleCatalogItemDic         = new Dictionary<string, CatalogItem>();
    public Dictionary<string, CatalogItem>      gooaleCatalogItemDic        = new Dictionary<string, CatalogItem>();
    public Dictionary<string, CatalogItem>      specialCatalogItemDic       = new Dictionary<string, CatalogItem>();
    public Dictionary<string, CatalogItem>      EnergyCatalogItemDic        = new Dictionary<string, CatalogItem>();

    /// <summary>
    /// Keyed by Pack UniqueId. PrepareShopDisplayItem looks packs up by activity id, so a pack
    /// shows only when a PACK activity uses the same id.
    /// </summary>
    public Dictionary<string, ShopPackData>     PackXmlDic                  = new Dictionary<string, ShopPackData>();
    /// <summary>
    /// Card id mapped to its Price values in XML order.
    /// </summary>
    public Dictionary<string, List<int>>        CardPriceXmlDic             = new Dictionary<string, List<int>>();
    public List<SpecialOfferTriggerInfo>        specialOfferTriggerList     = new List<SpecialOfferTriggerInfo>();

    public string                               ShopIDCommon                = "Shop";
    public string                               ShopIDPrompt                = "ShopSale";

    /// <summary>
    /// Copied from the ad check result on every IsFreeBoxAdAvailable call.
    /// </summary>
    public long nextFreeBoxAdLeftTime; 

    /// <summary>
    /// Fire-and-forget: the pipeline runs as its own coroutine and the caller cannot wait on it.
    /// </summary>
    public void InitIAPWhenLogin()
    {
        base.StartCoroutine(InitIAPPipeline());         
    }

    /// <summary>
    /// The fetch is awaited first so LoadXml's PrepareShopActivityData reads the freshly stored
    /// activity list. On a failed fetch it reads whatever list the profile already held.
    /// </summary>
    IEnumerator InitIAPPipeline()
    {
        yield return StartCoroutine(RetrieveShopActivity());
        yield return StartCoroutine(LoadXml());
    }

    public void RefreshOffer()
    {
        // Refreshes activities and rebuilds the display lists without touching the XML tables.
        base.StartCoroutine(RetrieveActivity());  
    }

    IEnumerator RetrieveActivity()
    {
        yield return StartCoroutine(RetrieveShopActivity());
        // Started, not yielded, so RetrieveActivity ends before the rebuild, which may still be
        // waiting on InitIAP.
        StartCoroutine(ResetActivityData());
    }

    /// <summary>
    /// Fetches the ids of the store activities currently active for this user and stores them on
    /// the profile for PrepareShopActivityData.
    /// </summary>
    public IEnumerator RetrieveShopActivity()
    {
        GetStoreActivitiesParameter activityparam = new GetStoreActivitiesParameter();
        AsyncResult<GetStoreActivitiesParameter, GetStoreActivitiesResult, NetError> activityResult = NetworkManager.instance.SendMessage<IGetAvailableStoreActivitiesIdsAPI, GetStoreActivitiesParameter, GetStoreActivitiesResult>(
            activityparam,
            null,
            null,
            true,
            0,
            false);

        yield return StartCoroutine(activityResult);
        
        // On error the profile keeps its previous activity list, and a caller waiting on this
        // coroutine carries on regardless.
        if (activityResult.hasError)
        {
            Debug.Log(string.Format("<color=red>GetStoreActivitiesParameter failed with error: {0}</color>", activityResult.error.message));
            yield break;
        }  

        // Replaces the whole list rather than merging with the old one.
        UserProfile.current.gameInfo.listStoreActivities = activityResult.result.ListStoreActivities;

    }

    public IEnumerator LoadShopData()  
    {
        Debug.Log("LoadStoreItemsFromServer Begin");
        Debugger.Log("LoadStoreItemsFromServer Begin");
        GetStoreItemsParameter storeParameter = new GetStoreItemsParameter();
        storeParameter.StoreId = ShopDataManager.SHOP_SALE_XML_FILENAME;

        AsyncResult<GetStoreItemsParameter, GetStoreItemsResults, NetError> storeResult = NetworkManager.instance.SendMessage<IGetStoreItemsAPI, GetStoreItemsParameter, GetStoreItemsResults>(
            storeParameter,
            null,
            null,
            true,
            0,
            false);

        yield return StartCoroutine(storeResult);
        // A null result is treated like an error: the loading indicator is hidden and nothing else
        // happens.
        if (storeResult.hasError || storeResult.result == null)
        {
            LoadingManager.instance.HideLoading();
        }
        else
        {
            foreach (StoreItem item in storeResult.result.Store)
            {
                string ssID = item.ItemId;
                if(ssID.Contains("com_nordadex_digital_spotit"))
                {
                }                
            }
        }
    }

    /// <summary>
    /// Fetches the full PlayFab catalog and sorts items by ItemClass. GemPackage and EnergyBoost
    /// items go to their own dictionaries and also to the platform dictionaries; SpecialPackage
    /// items go to specialCatalogItemDic.
    /// </summary>
    public IEnumerator LoadCatalogItemsFromServer()
    {
        Debugger.Log("ShopDataManager::LoadCatalogItemsFromServer Begin");

        AsyncResult<GetCatalogItemsParameter, GetCatalogItemsResults, NetError> catalogResult = NetworkManager.instance.SendMessage<IGetCatalogItemsAPI, GetCatalogItemsParameter, GetCatalogItemsResults>(
            new GetCatalogItemsParameter(),
            null,
            null,
            true,
            0,
            false);
        yield return StartCoroutine(catalogResult);
        // Returns before any Clear, so on failure the dictionaries from the previous successful
        // load stay usable.
        if (catalogResult.hasError || catalogResult.result == null)
        {
            Debugger.Log("ShopDataManager::LoadCatalogItemsFromServer failed");
            yield break;
        }

        
        GemCatalogItemDic.Clear();
        appleCatalogItemDic.Clear();
        gooaleCatalogItemDic.Clear();
        specialCatalogItemDic.Clear();
        EnergyCatalogItemDic.Clear();
        // Each item is routed only by exact ItemClass text. An item of any other class is ignored,
        // and Dictionary.Add throws if the catalog repeats an ItemId within one dictionary.
        foreach (CatalogItem item in catalogResult.result.Catalog)
        {
            string ssID = item.ItemId;
            if (item.ItemClass == "GemPackage")
            {
                GemCatalogItemDic.Add(ssID, item);
                // CustomData is the raw custom-data string, so this is a substring test. One item
                // can land in both the apple and gooale dictionaries.
                if (item.CustomData.Contains("apple_productId"))
                {
                    appleCatalogItemDic.Add(ssID, item);
                    Debugger.Log("apple_productId itemId = " + ssID);
                }
                if (item.CustomData.Contains("google_productId"))
                {
                    gooaleCatalogItemDic.Add(ssID, item);
                    Debugger.Log("google_productId itemId = " + ssID);
                }
            }
            if (item.ItemClass == "EnergyBoost")
            {
                EnergyCatalogItemDic.Add(ssID, item);
                if (item.CustomData.Contains("apple_productId"))
                {
                    appleCatalogItemDic.Add(ssID, item);
                    Debugger.Log("apple_productId itemId = " + ssID);
                }
                if (item.CustomData.Contains("google_productId"))
                {
                    gooaleCatalogItemDic.Add(ssID, item);
                    Debugger.Log("google_productId itemId = " + ssID);
                }
            }
            if (item.ItemClass == "SpecialPackage")
            {
                specialCatalogItemDic.Add(ssID, item);
                Debugger.Log("SpecialPackage itemId = " + ssID);
            }
        }
        Debugger.Log("ShopDataManager::LoadCatalogItemsFromServer Finish");
    }

    /// <summary>
    /// Returns the box id of the chapter-1 entry for this ID, or an empty string when the ID or its
    /// chapter-1 entry is absent.
    /// </summary>
    public string GetBoxID(string id)
    {
        string boxId = string.Empty;
        Dictionary<int, ShopBoxDetail> boxDetails = null;
        if (ShopBoxMatch.TryGetValue(id, out boxDetails))
        {
            ShopBoxDetail detail = null;
            if (boxDetails.TryGetValue(1, out detail))
                boxId = detail.boxId;
        }
        return boxId;
    }

    /// <summary>
    /// Same lookup with the given arena as the inner key. For example, ("A", 3) returns
    /// ShopBoxMatch["A"][3].boxId, or an empty string when no such entry exists.
    /// </summary>
    public string GetBoxID(string id, int curArena)
    {
        var boxId = string.Empty;
        Dictionary<int, ShopBoxDetail> boxDetails = null;
        if (ShopBoxMatch.TryGetValue(id, out boxDetails))
        {
            ShopBoxDetail detail = null;
            if (boxDetails.TryGetValue(curArena, out detail))
                boxId = detail.boxId;
        }
        return boxId;
    }

    public IEnumerator LoadXml() 
    {
        //Load from static data
        if (!initialized)
        {
            // The four item lists are appended to without a guard, which is why this block is
            // protected by initialized. The other loaders skip themselves when their target
            // already has data.
            LoadShopItemDataXML(SHOP_BOX_XML_FILENAME, BoxList);
            LoadShopItemDataXML(SHOP_GEM_XML_FILENAME, GemList);
            LoadShopItemDataXML(SHOP_GOLD_XML_FILENAME, GoldList); 
            LoadShopItemDataXML(SHOP_ENERGY_XML_FILENAME, EnergyList);

            LoadShopBoxMatchXML(SHOP_BOX_MATCH_XML_FILENAME);
            LoadShopActivityXML(SHOP_SALE_XML_FILENAME);
            LoadShopPackXML(SHOP_PACK_XML_FILENAME);
            LoadShopCardPriceXML(SHOP_CARD_PRICE_XML_FILENAME);
            LoadShopSpecialOfferTriggerXML(SHOP_SPECIAL_OFFER_TRIGGER_FILENAME);

            Debugger.Log("load xml complete");
			// Set before InitIAPWhenLogin below, so the LoadXml that pipeline starts sees true and
			// does nothing.
			initialized = true;

            // Uses the activity list as it stands now. The refetch started below writes to the
            // profile but is not reapplied in this pass.
            PrepareShopActivityData();
            
			// Start IAP programming
            Debugger.Log("InitIAP Begin");
            // Started without yielding; the polling loop below does the waiting, with a time limit
            // that InitIAP itself lacks.
            StartCoroutine(InitIAP());
			Stopwatch watch = new Stopwatch();
			watch.Reset();
			watch.Start();
            // Re-runs RetrieveShopActivity in parallel; its nested LoadXml is a no-op because of
            // the flag set above.
            ShopDataManager.instance.InitIAPWhenLogin();
			// Waits at most 15 seconds, checking once per frame. On timeout it continues anyway,
			// and PrepareShopDisplayGem then leaves out gem items whose ids are not yet in
			// m_productDic.
			while(!IAPManager.instance.isInitializeFinished && watch.Elapsed.TotalSeconds < 15)
			{
				yield return null;
			}
			watch.Stop();

            Debugger.Log("IAPManager.instance.isInitializeFinished = " + IAPManager.instance.isInitializeFinished);
            Debugger.Log("InitIAP End");

            // Display lists must exist before activity data is stamped onto them, so these two
            // calls must stay in this order.
            PrepareShopDisplayItem();
            UpdateShopItemWithActivityData();
        }
    }

    /// <summary>
    /// Returns at once when purchasing is already initialized. Otherwise it starts initialization
    /// and yields every frame with no time limit until IAPManager reports it is finished.
    /// </summary>
    IEnumerator InitIAP() 
    {
        if(IAPManager.instance.isInitializeFinished)
		{
			yield break;
		}
        IAPManager.instance.InitializePurchasing();

        while (!IAPManager.instance.isInitializeFinished) 
        {   
            yield return null;        
        }
    }
	
	/// <summary>
	/// Order matters: activities are sorted first because PrepareShopDisplayItem reads
	/// PackActivityList, and UpdateShopItemWithActivityData writes into the display lists built
	/// just before it.
	/// </summary>
	public IEnumerator ResetActivityData()
	{
		PrepareShopActivityData();
		yield return StartCoroutine(InitIAP());
		PrepareShopDisplayItem();
		UpdateShopItemWithActivityData();
	}

	// Reset gem part by revenue when non-consumable item has purchased
	public void ResetGemPartByRevenue()
	{
		// Only the gem list is rebuilt, but every category's activity values are stamped again;
		// box and gold items receive the same values they already had.
		PrepareShopDisplayGem();
		UpdateShopItemWithActivityData();
	}
	
	/// <summary>
	/// Sorts the profile's active activity ids into per-type lists using the definitions parsed
	/// from the ShopSale XML.
	/// </summary>
	private void PrepareShopActivityData()
	{
		List<string> activities = UserProfile.current.gameInfo.listStoreActivities;

		PackActivityList.Clear();
		BoxActivityList.Clear();

		GemActivityList.Clear();
		GemAddActivityList.Clear();
		GemReduceActivityList.Clear();

		GoldActivityList.Clear();

		// Ids with no ShopActivityDic entry are skipped. An id listed twice is added twice, which
		// does not change the priority winner later.
		for(int i = 0; i < activities.Count; ++i) 
	    {
	        string activityId = activities[i];
	        ShopActivityItem activityItem;
	        
	        if (!ShopActivityDic.TryGetValue(activityId, out activityItem))
	            continue;
	            
	        switch (activityItem.activityItemType)
	        {
	        case ShopActivityItem.EActivityItemType.PACK:
	            PackActivityList.Add(activityItem); 
	            break;
	        case ShopActivityItem.EActivityItemType.BOX:
	            BoxActivityList.Add(activityItem); 
	            break;
	        case ShopActivityItem.EActivityItemType.GEM_ADD_NUM:
	            GemAddActivityList.Add(activityItem); 
	            break;
	        case ShopActivityItem.EActivityItemType.GEM_REDUCE_PRI:
	            GemReduceActivityList.Add(activityItem); 
	            break;
	        case ShopActivityItem.EActivityItemType.GOLD:
	            GoldActivityList.Add(activityItem); 
	            break;
	        }
	    }
	    
	    // Add-number activities come before reduce-price ones. Because the priority pick keeps the
	    // first of equal priorities, an add-number activity wins a tie.
	    GemActivityList.AddRange(GemAddActivityList); 
	    GemActivityList.AddRange(GemReduceActivityList); 
	}

    private void PrepareShopDisplayItem()
    {
        PackDisplayList.Clear();
        // A pack activity shows its pack only when PackXmlDic has an entry with the same id;
        // others are silently dropped.
        if (PackActivityList.Count > 0)
        {            
            for (int i = 0; i < PackActivityList.Count; i++)
            {
                ShopActivityItem activityItem = PackActivityList[i];

                ShopPackData packData;
                if (ShopDataManager.instance.PackXmlDic.TryGetValue(activityItem.id, out packData))
                    PackDisplayList.Add(packData);
            }
        }

        // A fresh list of three default ShopItem entries each call. Code holding the previous list
        // object keeps the old entries.
        CardDisplayList = new List<ShopItem>();
        for (int i = 0; i < 3; i++)
        {
            CardDisplayList.Add(new ShopItem());
        }

        // Reference assignment: BoxDisplayList and BoxList become the same list object, so
        // activity updates to box display items also change BoxList's items.
        BoxDisplayList = BoxList;

        PrepareShopDisplayGem();
        
		//Determine which chapterID is PVPArenaInfo.MinDuelPoint by user current duelpoint, and show it with XML arena ID
		GoldDisplayList.Clear();
        
        // The arena XML is reloaded and parsed on every call. Entries are stored by ArenaID, so
        // repeats overwrite rather than duplicate.
        TextAsset arenaXMLFile = Resources.Load<TextAsset>("PVPArena");
        ParsePVPArenaInfoXML(arenaXMLFile.text);
		
		// With arenas whose MinDuelPoint values are 0, 100 and 300, a best duel point of 150 gives
		// arena 2, and only gold items with ChapterID 2 are shown.
		int currentArena = GetArenaByDuelPoint(UserProfile.current.gameInfo.bestDuelPoint);
		
        foreach (ShopItem item in ShopDataManager.instance.GoldList)
        {
			// An empty ChapterID parses to -1 in ConvertToInt and never matches an arena id.
			if(item.chapterID == currentArena)
			{
				GoldDisplayList.Add(item);
			}
        }
        Debugger.Log("Pick shop item End");
    }

    /// <summary>
    /// Keeps gem items that the store knows about and that are marked for the player's spending
    /// group.
    /// </summary>
    private void PrepareShopDisplayGem()
    {
        GemDisplayList.Clear();
        Debugger.Log("=============ShopDataManager.instance.GemList.Count = " + ShopDataManager.instance.GemList.Count);
        Debugger.Log("=============IAPManager.instance.m_productDic.Count = " + IAPManager.instance.m_productDic.Count);
        foreach (ShopItem item in ShopDataManager.instance.GemList)
        { 
            // Items whose id is not a key in IAPManager's product dictionary are left out, e.g.
            // when purchasing has not finished initializing.
            if (IAPManager.instance.m_productDic.ContainsKey(item.id))
            {
				// Show buyer/non-buyer item by current player revenue type
				if(UserProfile.current.gameInfo.purchaseRevenue > GameConfig.GetValue<int>("bank_offer_payer_threshold"))
				{
					if(item.isForBuyer) 
						GemDisplayList.Add(item);
				}
				else 
				{
					if(item.isForNonBuyer) 
						GemDisplayList.Add(item);
				}                
            }
        }
        Debugger.Log("=============GemDisplayList.Count = " + GemDisplayList.Count);
    }

    /// <summary>
    /// For box, gem and gold in turn, picks the active activity with the highest priority and
    /// copies its store name, timer flag, end time and per-slot numbers onto the display items.
    /// </summary>
    private void UpdateShopItemWithActivityData()
    {
        _currentBoxActivityItem = null;
        _currentGemActivityItem = null;
        _currentGoldActivityItem = null;
        if (BoxActivityList.Count > 0) 
        {
            // A later entry replaces the current pick only with a strictly higher priority, so
            // among equal priorities the first in the list wins.
            for (int i = 0; i < BoxActivityList.Count; i++) 
            {
                ShopActivityItem activityItem = BoxActivityList[i];
                if (_currentBoxActivityItem == null)
                {
                    _currentBoxActivityItem = activityItem;
                }
                else if (activityItem.priority > _currentBoxActivityItem.priority)
                {
                    _currentBoxActivityItem = activityItem;
                }
            }
            
            // Update box item
            List<ShopItem> itemList = ShopDataManager.instance.BoxDisplayList;
            // Slot j of the display list reads rateList[j] and numList[j], so both lists need at
            // least as many entries as there are display items, or indexing throws.
            for (int j = 0; j < itemList.Count; j++) 
            {
                int idx = j;
                ShopItem item = itemList[j];
                    
                item.shopId = _currentBoxActivityItem.storeName;
                item.isShowTimer = _currentBoxActivityItem.isShowTimer;
                // Convert.ToDateTime parses endingTime with the current culture; a null endingTime
                // yields DateTime.MinValue.
                DateTime end = Convert.ToDateTime(_currentBoxActivityItem.endingTime);
                item.dtEnd = end;
                    
                item.promotionRate = _currentBoxActivityItem.rateList[idx];
                // A positive rate marks a promotion and stores the slot's number as promotionNum.
                // Otherwise the number replaces costNum, while oldCostNum still holds the XML
                // price.
                if (item.promotionRate > 0)
                    item.promotionNum = _currentBoxActivityItem.numList[idx];
                else
                    item.costNum = _currentBoxActivityItem.numList[idx];
            }
        }

        // Gem activities cover both add-number and reduce-price types, merged in
        // PrepareShopActivityData and ranked together here.
        if (GemActivityList.Count > 0)
        {
            for (int i = 0; i < GemActivityList.Count; i++)
            {
                ShopActivityItem activityItem = GemActivityList[i];
                if (_currentGemActivityItem == null)
                {
                    _currentGemActivityItem = activityItem;
                }
                else if (activityItem.priority > _currentGemActivityItem.priority)
                {
                    _currentGemActivityItem = activityItem;
                }
            }

            // Update gem item
            List<ShopItem> itemList = ShopDataManager.instance.GemDisplayList;
            for (int j = 0; j < itemList.Count; j++) 
            {
                int idx = j;
                ShopItem item = itemList[j];

                item.shopId = _currentGemActivityItem.storeName;
                item.isShowTimer = _currentGemActivityItem.isShowTimer;
                DateTime end = Convert.ToDateTime(_currentGemActivityItem.endingTime);
                item.dtEnd = end;
                    
                item.promotionRate = _currentGemActivityItem.rateList[idx];
                if (item.promotionRate > 0)
                    item.promotionNum = _currentGemActivityItem.numList[idx];
                else
                    item.costNum = _currentGemActivityItem.numList[idx];
            }                                
        }

        if (GoldActivityList.Count > 0)
        {
            for (int i = 0; i < GoldActivityList.Count; i++)
            {
                ShopActivityItem activityItem = GoldActivityList[i];
                if (_currentGoldActivityItem == null)
                {
                    _currentGoldActivityItem = activityItem;
                }
                else if (activityItem.priority > _currentGoldActivityItem.priority)
                {
                    _currentGoldActivityItem = activityItem;
                }
            }

            // Update gold item
            List<ShopItem> itemList = ShopDataManager.instance.GoldDisplayList;
            for (int j = 0; j < itemList.Count; j++) 
            {
                int idx = j;
                ShopItem item = itemList[j];

                // Only gold items record which activity was applied.
                item.ActivityId = _currentGoldActivityItem.id;
                item.shopId = _currentGoldActivityItem.storeName;
                item.isShowTimer = _currentGoldActivityItem.isShowTimer;
                DateTime end = Convert.ToDateTime(_currentGoldActivityItem.endingTime);
                item.dtEnd = end;

                item.promotionRate = _currentGoldActivityItem.rateList[idx];
                if (item.promotionRate > 0)
                {
                    // Without client numbers the promotion amount is derived from the rate. For
                    // example, rate 0.5 on an item with num 1000 gives floor(|500|) = 500. When
                    // numList has entries, that slot's number is used instead.
                    int maxNum = Mathf.FloorToInt(Mathf.Abs(_currentGoldActivityItem.rateList[idx] * item.num));                    
                    item.promotionNum = (_currentGoldActivityItem.numList.Count == 0 )?maxNum:_currentGoldActivityItem.numList[idx];
                }
                else
                    item.costNum = _currentGoldActivityItem.numList[idx];
            }
        }
    }

    /// <summary>
    /// Reads an item table from ResourceManager, falling back to Resources.Load when it returns
    /// null, and appends the parsed items to the given list.
    /// </summary>
    private void LoadShopItemDataXML(string filePath, List<ShopItem> listShopItem)
    {
        string content = ResourceManager.instance.GetAssetDirectly<string>(filePath);
        if(content == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(filePath);
            ParseBasic(xmlFile.text, listShopItem);
        }
        else
        {
            ParseBasic(content, listShopItem);
        }
    }

    /// <summary>
    /// Parses item nodes from the root element's children. Each child needs an ID attribute; known
    /// sub-elements fill the matching ShopItem fields and unknown ones are ignored.
    /// </summary>
    void ParseBasic(string content, List<ShopItem> listShopItem)
    {
        StringReader read = null;      
        try
        {
            read = new StringReader(content);

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(read);
            // The root is taken as the document's last top-level node, so a declaration or comment
            // before the root element is skipped.
            XmlNode RootNode = xmlDoc.LastChild;
            
            foreach (XmlNode node in RootNode.ChildNodes)
            {
                ShopItem item = new ShopItem();
                item.id = ConvertToString(node.Attributes["ID"].Value);
                item.stableid = ConvertToString(node.Attributes["ID"].Value);
                // The item is added before its fields are read. If parsing throws midway, the
                // partly filled item and all earlier ones stay in the list.
                listShopItem.Add(item);
                foreach (XmlNode subNode in node.ChildNodes)
                {
                    switch (subNode.Name) 
                    {
                        case "Type":
                            item.itemType = ParseItemType(ConvertToString(subNode.InnerText));
                            break;
                        case "Icon":
                            item.icon = ConvertToString(subNode.InnerText);                            
                            break;
                        case "Order":
                            item.order = ConvertToInt(subNode.InnerText);
                            break;
                        case "ChapterID":
                            item.chapterID = ConvertToInt(subNode.InnerText);
                            break;
                        case "Name":
                            item.name = ConvertToString(subNode.InnerText);
                            break;
                        case "Num":
                            item.num = ConvertToInt(subNode.InnerText);
                            break;
                        case "Cost":
                            item.costType = ParseCostType(subNode.InnerText);
                            break;
                        case "CostNum":
                            // Both fields start equal, so activity overrides of costNum leave the
                            // table price available in oldCostNum.
                            item.costNum = ConvertToFloat(subNode.InnerText);
                            item.oldCostNum = ConvertToFloat(subNode.InnerText);
                            break;
                        case "CostIcon":
                            item.costIcon = ConvertToString(subNode.InnerText);
                            break;
                        case "MinGold":
                            item.minDropGold = ConvertToInt(subNode.InnerText);
                            break;
                        case "MaxGold":
                            item.maxDropGold = ConvertToInt(subNode.InnerText);
                            break;
                        case "ForBuyer":
                            // Convert.ToBoolean accepts true or false in any letter case. Other
                            // text throws and ends the parse of the whole file in the catch below.
                            item.isForBuyer = Convert.ToBoolean(subNode.InnerText);
                            break;
                        case "ForNonBuyer":
                            item.isForNonBuyer = Convert.ToBoolean(subNode.InnerText);
                            break;
                        case "EffectTime":
                            item.effectTime = ConvertToInt(subNode.InnerText);
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged; no exception reaches LoadXml, and items parsed so far
            // remain.
            Debug.LogWarning("Failed reading Unit xml file content." + ex);
        }
    }

    private void LoadShopBoxMatchXML(string filepath)
    {
        // Skips loading when the table already has entries.
        if (ShopBoxMatch.Count > 0)
            return;
            
        string content = ResourceManager.instance.GetAssetDirectly<string>(filepath);
        if (content == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(filepath);
            ParseShopBoxMatchXML(xmlFile.text);
        }
        else
        {
            ParseShopBoxMatchXML(content);
        }
    }

    private void ParseShopBoxMatchXML(string xmldata)
    {
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        using(StringReader read = new StringReader(xmldata))
        {
            xmldoc.Load(read);
        }

        // Only BoxDetails elements directly under a ShopBox root are read.
        XmlNodeList nodes = xmldoc.SelectNodes("ShopBox/BoxDetails");
        for(int i = 0; i < nodes.Count; ++i)
        {
            XmlNode node = nodes[i];

            ShopBoxDetail detail = new ShopBoxDetail();
            for(int j = 0; j < node.ChildNodes.Count; ++j)
            {
                XmlNode subNode = node.ChildNodes[j];
                switch(subNode.Name)
                {
                    case "ID":
                        detail.id = subNode.InnerText;
                        break;
                    case "ChapterID":
                        // Unparsable text leaves chapterId at 0, so such an entry is stored under
                        // chapter 0.
                        int.TryParse(subNode.InnerText, out detail.chapterId);
                        break;
                    case "BoxID":
                        detail.boxId = subNode.InnerText;
                        break;
                    case "Icon":
                        detail.icon = subNode.InnerText;
                        break;
                    case "MinGold":
                        int.TryParse(subNode.InnerText, out detail.minGold);
                        break;
                    case "MaxGold":
                        int.TryParse(subNode.InnerText, out detail.maxGold);
                        break;
                    default:
                        break;
                }
            }

            // Entries without an ID are dropped because they could not be looked up.
            if (string.IsNullOrEmpty(detail.id)) continue;

            Dictionary<int, ShopBoxDetail> details = null;
            if (!ShopBoxMatch.TryGetValue(detail.id, out details))
            {
                details = new Dictionary<int, ShopBoxDetail>();
                ShopBoxMatch[detail.id] = details;
            }
            // A later entry with the same ID and chapter overwrites the earlier one.
            details[detail.chapterId] = detail;
        }
    }

    private void LoadShopActivityXML(string filepath)
    {
        if (ShopActivityDic.Count > 0)
            return;
            
        string content = ResourceManager.instance.GetAssetDirectly<string>(filepath);
        if (content == null)
        {            
            TextAsset xmlFile = Resources.Load<TextAsset>(filepath);
            ParseShopActivityXML(xmlFile.text);
        }
        else
        {
            ParseShopActivityXML(content);
        }
    }

    /// <summary>
    /// Builds ShopActivityDic from Sale elements. UniqueId, StoreName, Priority, ActivityType and
    /// ShowTimer are read without null checks, so a missing one throws out of this method uncaught.
    /// </summary>
    private void ParseShopActivityXML(string xmldata)
    {
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        using(StringReader read = new StringReader(xmldata))
        {
            xmldoc.Load(read);
        }

        XmlNodeList nodes = xmldoc.SelectNodes("ShopSale/Sale");
        for(int i = 0; i < nodes.Count; ++i)
        {
            XmlNode node = nodes[i];

            ShopActivityItem item = new ShopActivityItem();
            item.id = ConvertToString(node.Attributes["UniqueId"].Value);
            item.storeName = ConvertToString(node.Attributes["StoreName"].Value);
            item.priority = ConvertToInt(node.Attributes["Priority"].Value);
            item.activityItemType = ParseActivityType(node.Attributes["ActivityType"].Value);
            // Exact, case-sensitive comparison: only the text "true" enables the timer, and "True"
            // counts as false.
            item.isShowTimer = node.Attributes["ShowTimer"].Value == "true" ? true : false;
            // ShowAtLogin and ShowAtArena are optional; when absent, the item keeps its default
            // values.
            if (node.Attributes["ShowAtLogin"] != null)
                item.isShowAtLogin = node.Attributes["ShowAtLogin"].Value == "true" ? true : false;
            if (node.Attributes["ShowAtArena"] != null)
                item.isShowAtArena = node.Attributes["ShowAtArena"].Value == "true" ? true : false;

            for(int j = 0; j < node.ChildNodes.Count; ++j)
            {
                XmlNode subNode = node.ChildNodes[j];
                switch(subNode.Name)
                {
                    case "SaleTitleLocID":
                        item.titleLOC = subNode.InnerText;
                        break;
                    case "SaleDescLocID":
                        item.descLOC = subNode.InnerText;
                        break;
                    case "OpenTime":
                        // The end time comes from the OpenTime element's higher attribute and is
                        // parsed later with Convert.ToDateTime.
                        item.endingTime = ConvertToString(subNode.Attributes["higher"].Value);
                        break;
                    case "ClientNumber":
                        // Every attribute of the element is taken in document order whatever its
                        // name. For example, a="100" b="200" gives [100, 200], which become
                        // display slots 0 and 1.
                        item.numList = ParseClientNumber(subNode);
                        break;
                    case "ClientRate":
                        item.rateList = ParseClientRate(subNode);
                        break;
                    case "UserBuyThisTotalCount":
                        item.maxBuyCount = ConvertToInt(subNode.InnerText);
                        break;
                    default:
                        break;
                }
            }
            // A repeated UniqueId replaces the earlier definition.
            ShopActivityDic[item.id] = item;
        }
    }

    private void LoadShopPackXML(string filepath)     
    {
        if (PackXmlDic.Count > 0)
            return;
            
        string content = ResourceManager.instance.GetAssetDirectly<string>(filepath);
        if (content == null)
        {            
            TextAsset xmlFile = Resources.Load<TextAsset>(filepath);
            ParseShopPackXML(xmlFile.text);
        }
        else
        {
            ParseShopPackXML(content);
        }
    }

    /// <summary>
    /// Builds PackXmlDic from Pack elements keyed by UniqueId; Item1 to Item3 each add one entry to
    /// the pack's item list.
    /// </summary>
    private void ParseShopPackXML(string xmldata)
    {
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        using(StringReader read = new StringReader(xmldata))
        {
            xmldoc.Load(read);
        }

        XmlNodeList nodes = xmldoc.SelectNodes("ShopPack/Pack");
        for(int i = 0; i < nodes.Count; ++i)
        {
            XmlNode node = nodes[i];

            ShopPackData item = new ShopPackData();
            item.id = ConvertToString(node.Attributes["UniqueId"].Value);

            for(int j = 0; j < node.ChildNodes.Count; ++j)
            {
                XmlNode subNode = node.ChildNodes[j];
                switch(subNode.Name)
                {
                    case "PackID":
                        item.packId = subNode.InnerText;
                        break;
                    case "ValueMultiplier":
                        // Text containing x, such as "x2", is kept as display text in xValue.
                        // Plain numbers such as "1.5" become multiplier 1.5.
                        if(subNode.InnerText.Contains("x")) // "x2"
                            item.xValue = subNode.InnerText;
                        else
                            item.multiplier = ConvertToFloat(subNode.InnerText);
                        break;
                    case "Item1":
                    case "Item2":
                    case "Item3":
                        ParsePackItem(item, subNode);
                        break;
                    case "OfferTag":
                        item.tagLoc = subNode.InnerText;
                        break;
                    case "CostType":
                        item.costType = ParseCostType(subNode.InnerText);
                        break;
                    case "CostNum":
                        // Unlike ConvertToInt, Convert.ToInt32 throws on empty text instead of
                        // returning -1.
                        item.costNum = Convert.ToInt32(subNode.InnerText);
                        break;
                    case "TitleAsset":
                        item.titleBg = subNode.InnerText;
                        break;
                    case "BgAsset":
                        item.contentBg = subNode.InnerText;
                        break;
                    default:
                        break;
                }
            }
            PackXmlDic[item.id] = item;
        }
    }

    private void ParsePackItem(ShopPackData info, XmlNode node)
    {
        // An ItemN element with no attributes adds nothing. With some attributes, Name, Icon,
        // Number and Type must all be present.
        if (node.Attributes.Count < 1)
            return;

        PackItem item = new PackItem();
        item.name = ConvertToString(node.Attributes["Name"].Value);
        item.icon = ConvertToString(node.Attributes["Icon"].Value);
        item.count = ConvertToInt(node.Attributes["Number"].Value);

        string srcTypeStr = ConvertToString(node.Attributes["Type"].Value);
        // Type text is matched case-sensitively, and any unlisted value is treated as a dobble
        // card.
        switch(srcTypeStr)
        {
            case "box":
                item.type = ShopItem.EItemType.BOX;
                break;
            case "gold":
                item.type = ShopItem.EItemType.GOLD;
                break;
            case "gem":
                item.type = ShopItem.EItemType.GEM;
                break;
            case "dobbleCard":
                item.type = ShopItem.EItemType.DOBBLECARD;
                break;
            case "powerCard":
                item.type = ShopItem.EItemType.POWERCARD;
                break;
            case "energyboost":
                item.type = ShopItem.EItemType.ENERGY;
                break;
            default:
                // Default card handle
                item.type = ShopItem.EItemType.DOBBLECARD;
                break;
        }

        info.itemList.Add(item);
    }

    /// <summary>
    /// Maps the numeric ActivityType text "1" to "5" to an activity type; any other text falls back
    /// to BOX.
    /// </summary>
    private ShopActivityItem.EActivityItemType ParseActivityType(string activityType)
    {
        ShopActivityItem.EActivityItemType type; 
        switch(activityType)
        {
            case "1":
                type = ShopActivityItem.EActivityItemType.BOX;
                break;
            case "2":
                type = ShopActivityItem.EActivityItemType.GEM_ADD_NUM;
                break;
            case "3":
                type = ShopActivityItem.EActivityItemType.GEM_REDUCE_PRI;
                break;
            case "4":
                type = ShopActivityItem.EActivityItemType.GOLD;
                break;
            case "5":
                type = ShopActivityItem.EActivityItemType.PACK;
                break;
            default:
                type = ShopActivityItem.EActivityItemType.BOX;
                break;
        }
        return type;
    }

    private List<int> ParseClientNumber(XmlNode node) 
    {
        List<int> res = new List<int>();
        for(int i = 0; i < node.Attributes.Count; ++i)
        {
            int res0 = Convert.ToInt32(node.Attributes[i].Value);
            res.Add(res0);
        }   
        return res;
    }

    /// <summary>
    /// Uses the invariant culture so "0.5" parses the same on devices whose locale uses a comma as
    /// the decimal separator.
    /// </summary>
    private List<float> ParseClientRate(XmlNode node) 
    {
        List<float> res = new List<float>();
        for(int i = 0; i < node.Attributes.Count; ++i)
        {
            float res0 = float.Parse(node.Attributes[i].Value, CultureInfo.InvariantCulture);
            res.Add(res0);
        }   
        return res;
    }
    
    //key : cardID, value : list of card price
    private void LoadShopCardPriceXML(string filepath)
    {
        // Loads only when the dictionary is still empty.
        if (CardPriceXmlDic.Count > 0)
            return;
            
        string content = ResourceManager.instance.GetAssetDirectly<string>(filepath);
        if (content == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(filepath);
            ParseCardPriceXML(xmlFile.text);
        }
        else
        {
            ParseCardPriceXML(content);
        }
    }

    //key : cardID, value : list of card price
    private void ParseCardPriceXML(string xmldata)
    {
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        using(StringReader read = new StringReader(xmldata))
        {
            xmldoc.Load(read);
        }

        XmlNodeList nodes = xmldoc.SelectNodes("CardPrices/CardPrice");
        for(int i = 0; i < nodes.Count; ++i)
        {
            XmlNode node = nodes[i];
            string cardID = string.Empty;

            for(int j = 0; j < node.ChildNodes.Count; ++j)
            {
                XmlNode subNode = node.ChildNodes[j];
                switch(subNode.Name)
                {
                    case "CardID":
                        cardID = subNode.InnerText;
                        if(!CardPriceXmlDic.ContainsKey(cardID)) //new card
                        {
                            List<int> costList = new List<int>();
                            CardPriceXmlDic.Add(cardID, costList);
                        }
                        break;
                    case "BuyCount":
                        break;
                    case "Price":
                        List<int> costList1 = null;
                        CardPriceXmlDic.TryGetValue(cardID, out costList1);
                        costList1.Add(ConvertToInt(subNode.InnerText));
                        break;
                    default:
                        break;
                }
            }
        }
        Debugger.Log("ParseCardPriceXML Finished");
    }

    //shop offer event
    private void LoadShopSpecialOfferTriggerXML(string filepath)
    {
        // Loads only when the trigger list is still empty.
        if (specialOfferTriggerList.Count > 0)
            return;
            
        string content = ResourceManager.instance.GetAssetDirectly<string>(filepath);
        if (content == null)
        {
            TextAsset xmlFile = Resources.Load<TextAsset>(filepath);
            ParseShopSpecialOfferTriggerXML(xmlFile.text);
        }
        else
        {
            ParseShopSpecialOfferTriggerXML(content);
        }
    }

    /// <summary>
    /// Builds specialOfferTriggerList with one entry per Trigger element. A missing TriggerID or
    /// Count stays 0 and a missing Type stays Unknown.
    /// </summary>
    private void ParseShopSpecialOfferTriggerXML(string xmldata)
    {
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        using (StringReader read = new StringReader(xmldata))
        {
            xmldoc.Load(read);
        }

        XmlNodeList nodes = xmldoc.SelectNodes("OfferTriggers/Trigger");
        for (int i = 0; i < nodes.Count; ++i)
        {
            XmlNode node = nodes[i];
            int id = 0;
            SpecialOfferTriggerInfo.Type type = SpecialOfferTriggerInfo.Type.Unknown;
            int count = 0;

            for (int j = 0; j < node.ChildNodes.Count; ++j)
            {
                XmlNode subNode = node.ChildNodes[j];
                switch (subNode.Name)
                {
                    case "TriggerID":
                        int.TryParse(subNode.InnerText, out id);
                        break;
                    case "Type":
                        // Enum.Parse here is case-sensitive and throws on an unknown name; nothing
                        // in this method catches it.
                        type = (SpecialOfferTriggerInfo.Type)Enum.Parse(typeof(SpecialOfferTriggerInfo.Type), subNode.InnerText);
                        break;
                    case "Count":
                        int.TryParse(subNode.InnerText, out count);
                        break;
                    default:
                        break;
                }
            }

            specialOfferTriggerList.Add(new SpecialOfferTriggerInfo() { id = id, type = type, count = count });
        }

        Debugger.Log("ParseShopSpecialOfferTriggerXML Finished");
    }

    /// <summary>
    /// Maps the item Type text SC, HC, Box or ENERGY to an item type; anything else counts as gold.
    /// </summary>
    private ShopItem.EItemType ParseItemType(string itemType)
    {
        ShopItem.EItemType type; 
        switch(itemType)
        {
            case "SC":
                type = ShopItem.EItemType.GOLD;
                break;
            case "HC":
                type = ShopItem.EItemType.GEM;
                break;
            case "Box":
                type = ShopItem.EItemType.BOX;
                break;
            case "ENERGY":
                type = ShopItem.EItemType.ENERGY;
                break;
            default:
                type = ShopItem.EItemType.GOLD;
                break;
        }
        return type;
    }

    /// <summary>
    /// Maps the cost text SC, HC or Dollar to a cost type; anything else counts as gold.
    /// </summary>
    private ShopItem.ECostType ParseCostType(string itemType)
    {
        ShopItem.ECostType type; 
        switch(itemType)
        {
            case "SC":
                type = ShopItem.ECostType.GOLD;
                break;
            case "HC":
                type = ShopItem.ECostType.GEM;
                break;
            case "Dollar":
                type = ShopItem.ECostType.DOLLAR;
                break;
            default:
                type = ShopItem.ECostType.GOLD;
                break;
        }
        return type;
    }

    /// <summary>
    /// Returns -1 for empty text. Other text goes through Convert.ToInt32, which throws on
    /// non-numeric input and returns 0 for null.
    /// </summary>
    private int ConvertToInt(string value)
    {
        int nValue = -1;
        if(value != string.Empty)
            nValue = Convert.ToInt32(value);
        return nValue;
    }

    /// <summary>
    /// Returns -1 for empty text, otherwise parses with the invariant culture.
    /// </summary>
    private float ConvertToFloat(string value)
    {
        float nValue = -1;
        if(value != string.Empty)
            nValue = float.Parse(value, CultureInfo.InvariantCulture);
        return nValue;
    }

    /// <summary>
    /// Turns empty text into null so later code can treat an empty value as absent.
    /// </summary>
    private string ConvertToString(string value)
    {
        string nValue = null;
        if(value != string.Empty)
            nValue = value;
        return nValue;
    }

    //return the current chaper ID
    private int GetCurrentChapterID()
    {
        // Returns the 1-based index of the last unlocked chapter before the first locked one,
        // judged by each chapter's first mission. Chapters with no battles or no progress entry
        // are skipped without stopping the scan. For example, chapters 1 and 2 unlocked and
        // chapter 3 locked gives 2; if none qualifies, the result is -1.
        int currentChapterID = -1;
        List<List<BattleData>> chapterList = PVEDataManager.instance.chapterList;
        for (int i = 0; i < chapterList.Count; ++i)
        {
            List<BattleData> chapter = chapterList[i];
            if (chapter == null || chapter.Count == 0)
                continue;
            int firstBattleMissionId = chapter[0].missionId;
            PVEProgressInfo progressInfo = null;
            if (!UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(firstBattleMissionId, out progressInfo))
                continue;
            if (progressInfo.locked)
            {
                break;
            }
            else
                currentChapterID = i + 1;
        }
        return currentChapterID;
    }

    //if the user complete all chaper's battle
    private bool IsAllLevelComplete(int currentChapterID, List<List<BattleData>> chapterList)
    {
        // Only when the current chapter is the last one does it check the final mission of the
        // last chapter. Any star recorded there means every level is complete.
        if (currentChapterID == chapterList.Count)
        {
            List<BattleData> battleDataList = chapterList[chapterList.Count - 1];
            int lastBattleMissionID = battleDataList[battleDataList.Count - 1].missionId;
            PVEProgressInfo progressInfo = null;
            bool success = UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(lastBattleMissionID, out progressInfo);
            if (success)
            {
                if (progressInfo.starRecord > 0)
                    return true;
                else
                    return false;
            }
            else
                Debug.LogError("NoT get progressInfo");
            return false;
        }
        else
            return false;
    }

    private void ParsePVPArenaInfoXML(string xmldata)
    {
        // Every exception is swallowed, so a malformed arena file leaves whatever entries were
        // parsed before the failure. Each PVPArena element needs ArenaID, Name, ListTitle and
        // MinDuelPoint.
        try
        {
            using (StringReader read = new StringReader(xmldata))
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(read);

                XmlNodeList nodes = xmldoc.SelectNodes("PVPArena/PVPArena");
                for (int i = 0; i < nodes.Count; ++i)
                {
                    XmlNode node = nodes[i];
                    int arenaId = Convert.ToInt32(node["ArenaID"].InnerText);
                    string name = Convert.ToString(node["Name"].InnerText);
                    string titleName = Convert.ToString(node["ListTitle"].InnerText);
                    int duelPoint = Convert.ToInt32(node["MinDuelPoint"].InnerText);

                    PVPArenaInfo pvpArenaInfo = new PVPArenaInfo();
                    pvpArenaInfo.arenaId = arenaId;
                    pvpArenaInfo.name = name;
                    pvpArenaInfo.titleName = titleName;
                    pvpArenaInfo.duelPoint = duelPoint;
                    _pvpArenaInfos[arenaId] = pvpArenaInfo;
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// Convenience overload that discards the duel-point range of the arena.
    /// </summary>
    private int GetArenaByDuelPoint(int duelPoint)
    {
        int minDuelPoint = 0;
        int maxDuelPoint = 1;
        return GetArenaByDuelPoint(duelPoint, out minDuelPoint, out maxDuelPoint);
    }

    /// <summary>
    /// Returns the arena whose MinDuelPoint range contains the points. For example, with arenas
    /// 1:0, 2:100 and 3:300, 150 skips arena 1 (not below 100), matches 100 ≤ 150 &lt; 300, and
    /// returns 2 with range 100..299. A value of 400 returns 3 (Count) with range 300..300.
    /// </summary>
    private int GetArenaByDuelPoint(int duelPoint, out int minDuelPoint, out int maxDuelPoint)
    {
        PVPArenaInfo leftArenaInfo = null;
        PVPArenaInfo rightArenaInfo = null;

        minDuelPoint = 0;
        maxDuelPoint = 0;

        // Without an arena 1, it returns 1 and leaves the range as 0..0.
        if (!_pvpArenaInfos.TryGetValue(1, out leftArenaInfo))
            return 1; // default 1;

        // The highest arena is looked up by id equal to Count, relying on contiguous ids.
        _pvpArenaInfos.TryGetValue(_pvpArenaInfos.Count, out rightArenaInfo);

        if (duelPoint < leftArenaInfo.duelPoint)
        {
            minDuelPoint = leftArenaInfo.duelPoint;
            // Points below arena 1's minimum still map to arena 1, with the range reported up to
            // one less than arena 2's minimum.
            maxDuelPoint = _pvpArenaInfos[2].duelPoint - 1;
            return 1;
        }
        else if (duelPoint >= rightArenaInfo.duelPoint)
        {
            minDuelPoint = rightArenaInfo.duelPoint;
            maxDuelPoint = rightArenaInfo.duelPoint;
            return _pvpArenaInfos.Count;
        }
        else
        {
            int arenaId = 0;
            for (arenaId = 1; arenaId <= _pvpArenaInfos.Count; ++arenaId)
            {
                _pvpArenaInfos.TryGetValue(arenaId + 1, out rightArenaInfo);

                if (leftArenaInfo.duelPoint <= duelPoint && duelPoint < rightArenaInfo.duelPoint)
                {
                    minDuelPoint = leftArenaInfo.duelPoint;
                    maxDuelPoint = rightArenaInfo.duelPoint - 1;
                    break;
                }

                leftArenaInfo = rightArenaInfo;
            }

            // After the loop breaks, arenaId is the id whose minimum was left of the match.
            return arenaId;
        }
    }

    public bool IsFreeBoxAdAvailable()
    {
        AdvertisementCheckStatus checkResult = null;
        // Asks the ad manager whether the free-box video can play. Its check result also carries
        // the wait time and denial reason used below.
        bool isReady = AdvertisementManager.instance.IsAdReady("freeboxVideo", out checkResult);
        // Stored even when the ad is ready, so the field always reflects the latest check.
        nextFreeBoxAdLeftTime = checkResult.nextAvailableLeftTime;
        if (!isReady)
        {
            // Each refusal from the ad manager is reported to analytics with the reason it gave.
            AnalyticsLogger.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO, AnalyticsLogger.GetAdsContexId("freeboxVideo"),
                AnalyticsLogger.GetAdsDeniedReason(checkResult.deniedReason), AnalyticsLogger.AdsDeniedLogicReason.NA);
        }
        else
        {
            AnalyticsLogger.AdsDeniedLogicReason logic = AnalyticsLogger.AdsDeniedLogicReason.NA;
            if (logic != AnalyticsLogger.AdsDeniedLogicReason.NA)
            {
                AnalyticsLogger.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO, AnalyticsLogger.GetAdsContexId("freeboxVideo"),
                    AnalyticsLogger.AdsDeniedReason.NA, logic);
            }
        }
        Debugger.Log("<color=green>IsAdReady = " + isReady + ", DeniedReason = " + checkResult.deniedReason.ToString() + "</color>");

        return isReady;
    }

    //get local notification text
    public bool GetLocalNotificationShopTwoFreeChestsAreReadyToOpen(out NotificationInfo notification)
    {
        // Returns false, with no notification, when shop data has not been fetched or the free box
        // count is negative.
        notification = null;
        if (shopCardBoxData == null || shopCardBoxData.freeBoxAvailableNum < 0)
            return false;

        // If both free boxes are available or their ready time has already passed, the
        // notification is set 10 minutes from now as a margin.
        if (shopCardBoxData.freeBoxAvailableNum == 2 || TimeManager.instance.serverStampMilliseconds >= shopCardBoxData.twoFreeBoxAvailableTimeStampMilliseconds)
        {
            //message:Two free chests is ready to open , give player 10 minutes magin
            notification = new NotificationInfo();
            notification.title = string.Empty;
            notification.message = LocalizationManager.Get("LOC_PN_FREE_CHESTS");
            notification.date = DateTime.Now.AddMinutes(10);
        }
        else
        {
            notification = new NotificationInfo();
            notification.title = string.Empty;
            notification.message = LocalizationManager.Get("LOC_PN_FREE_CHESTS");
            // Otherwise it fires when both boxes become ready. For example, a ready stamp
            // 1,800,000 ms after the current server stamp schedules it 30 minutes from now.
            notification.date = DateTime.Now.AddMilliseconds(shopCardBoxData.twoFreeBoxAvailableTimeStampMilliseconds - TimeManager.instance.serverStampMilliseconds);
        }
        return true;
    }

    //******************Network API**************************
    public IEnumerator RetrieveCardAndBoxInShop(bool isFromLogin = false) 
    {
        GetShopDataParameter cardparam = new GetShopDataParameter();
        AsyncResult<GetShopDataParameter, Dobble.Net.GetShopDataResult, NetError> shopDataResult = NetworkManager.instance.SendMessage<IGetShopDataAPI, GetShopDataParameter, Dobble.Net.GetShopDataResult>(
            cardparam,
            null,
            null,
            true,
            0,
            false);

        yield return StartCoroutine(shopDataResult);
        
        // On error the previous shopCardBoxData and shopNotificationNum are left unchanged.
        if (shopDataResult.hasError)
        {
            Debugger.Log(string.Format("<color=red>Get shop box and card failed with error: {0}</color>", shopDataResult.error.message));
            yield break;
        }  

        shopCardBoxData = shopDataResult.result;

        shopNotificationNum = 0;
        // At login free boxes always count toward the badge. Otherwise they count only when the
        // free-box ad is ready, which also refreshes nextFreeBoxAdLeftTime.
        if (isFromLogin)
        {
            shopNotificationNum += shopCardBoxData.freeBoxAvailableNum;
        }
        else
        {
            if (IsFreeBoxAdAvailable())
                shopNotificationNum += shopCardBoxData.freeBoxAvailableNum;
        }

        //3 Cards notification
        string cardNames = string.Empty;
        // The card ids are joined, without separators and in server order, into one signature used
        // to detect a change in the offered cards.
        foreach (ShopCardItem cardItem in shopCardBoxData.listAvailableCard)
        {
            cardNames += cardItem.cardID;
        }

        string card1Notification = "card1";
        string card2Notification = "card2";
        string card3Notification = "card3";

        if (PlayerPrefs.HasKey("ShopCardNames"))
        {
            string currentCardNames = PlayerPrefs.GetString("ShopCardNames");
            // A new card set turns all three card flags back on and adds 3. For example, one free
            // box plus a changed card set gives a badge of 4.
            if (currentCardNames != cardNames)
            {
                PlayerPrefs.SetString("ShopCardNames", cardNames);
                PlayerPrefs.SetInt(card1Notification, 1);
                PlayerPrefs.SetInt(card2Notification, 1);
                PlayerPrefs.SetInt(card3Notification, 1);

                shopNotificationNum += 3;
            }
            else
            {
                // For an unchanged card set, each flag still set to 1 adds one. For example, flags
                // 1, 0 and 1 add 2.
                shopNotificationNum += PlayerPrefs.GetInt(card1Notification);
                shopNotificationNum += PlayerPrefs.GetInt(card2Notification);
                shopNotificationNum += PlayerPrefs.GetInt(card3Notification);
            }
        }
        else
        {
            // On first run nothing is stored yet, so the current cards are saved and all three
            // count as unseen.
            PlayerPrefs.SetString("ShopCardNames", cardNames);
            PlayerPrefs.SetInt(card1Notification, 1);
            PlayerPrefs.SetInt(card2Notification, 1);
            PlayerPrefs.SetInt(card3Notification, 1);
            shopNotificationNum += 3;
        }
        Debugger.Log("success");

        yield return null;
    }

    //******************Network API***************************
}
