/*
 * Wraps Google Play in-app billing through the Prime31 GoogleIAB plugin behind static methods and
 * outside callbacks. Init registers handlers on GoogleIABManager once, picks the release or debug
 * product id list, then calls GoogleIAB.init. When billing is reported supported, the handler
 * queries inventory. The inventory reply fills m_product_list, consumes leftover gem purchases,
 * remembers an owned subscription and unlocks Purchase. After a successful purchase the record is
 * saved locally; gem products are then consumed and report success only when the consume succeeds,
 * while subscriptions report at once. Product ids carry a gem number before a 'g' or a day number
 * before a 'd', and the lookup helpers translate between those and in-game amounts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;

public class IapUtil : MonoBehaviour {
	public delegate void IapPurchaseCallBack (object purchase);
	public delegate void IapReceivedEventCallBack (List<object> purchases, List<object> skus);
	public delegate void IapStringCallBack (string error);

	//外部设置监听回调
	public static IapUtil.IapPurchaseCallBack purchaseSuccessCallBack = null;
	public static IapUtil.IapStringCallBack purchaseFailedCallBack = null;
	public static IapUtil.IapReceivedEventCallBack receivedEventCallBack = null;
	public static IapUtil.IapStringCallBack receivedFailEventCallBack = null;

	private static System.Action e_billingSupportedEvent;  
	private static System.Action<string> e_billingNotSupportedEvent;    
	private static System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> e_queryInventorySucceededEvent;
	private static System.Action<string> e_queryInventoryFailedEvent;
	private static System.Action<string, string> e_purchaseCompleteAwaitingVerificationEvent; 
	private static System.Action<GooglePurchase> e_purchaseSucceededEvent;   
	private static System.Action<string, int> e_purchaseFailedEvent;  
	private static System.Action<GooglePurchase> e_consumePurchaseSucceededEvent;   
	private static System.Action<string> e_consumePurchaseFailedEvent;
	
	private static System.Action d_billingSupportedEvent;  
	private static System.Action<string> d_billingNotSupportedEvent;    
	private static System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> d_queryInventorySucceededEvent;
	private static System.Action<string> d_queryInventoryFailedEvent;
	private static System.Action<string, string> d_purchaseCompleteAwaitingVerificationEvent; 
	private static System.Action<GooglePurchase> d_purchaseSucceededEvent;   
	private static System.Action<string, int> d_purchaseFailedEvent;  
	private static System.Action<GooglePurchase> d_consumePurchaseSucceededEvent;   
	private static System.Action<string> d_consumePurchaseFailedEvent;

	//转换 productIdentifier
	static ProductInfo GetProductById(string id) 
	{
		if(m_product_list == null )
		{
			return null;
		}
		// Linear search by exact id. A match yields a new ProductInfo holding the price string, id
		// and currency code; no list or no match gives null.
		foreach (var item in m_product_list) {
			if(item.productId == id)
			{
				return new ProductInfo() { formattedPrice = item.price, productIdentifier = item.productId, currencyCode = item.priceCurrencyCode };
			}
		}
		return null;
	}
    /// <summary>
    /// Takes an in-game gem amount, converts it back to the number used in product ids, and
    /// compares that with the text before the first 'g'. For example, 1100 becomes "100", which
    /// matches "100gems2". Logs an error and returns null when nothing matches.
    /// </summary>
    public static ProductInfo GetProductByGems(int gems)
    {
        if (m_product_list == null)
        {
            return null;
        }
        foreach (var item in m_product_list)
        {
            if (item.productId.Split('g')[0] == RealGemToProductGems(gems))
            {
                return new ProductInfo() { formattedPrice = item.price, productIdentifier = item.productId, currencyCode = item.priceCurrencyCode };
            }
        }
        Debuger.LogError("Can't StoreKitProduct: " + gems);
        return null;
    }

    public static ProductInfo GetProductByDays(int days)
    {
        // In non-release builds the day count is shifted onto the debug ids by the backstage
        // selection: 30 becomes 2030, 1030 or 3030, matching "2030days", "1030days" or "3030days".
        // Any other selection leaves it unchanged.
        if (!Const.IS_RELEASE)
        {
            if (UrlReplaceModel.BACKSTAGE_SELECT == BACKSTAGE_SELECT_TYPE.curr_product_id)
            {
                days = days + 2000;
            }
            else if (UrlReplaceModel.BACKSTAGE_SELECT == BACKSTAGE_SELECT_TYPE.test)
            {
                days += 1000;
            }
            else if (UrlReplaceModel.BACKSTAGE_SELECT == BACKSTAGE_SELECT_TYPE.num)
            {
                days += 3000;
            }
        }

        if (m_product_list == null)
        {
            return null;
        }
        foreach (var item in m_product_list)
        {
            // Compares the text before the first 'd', so "30days" yields "30".
            if (item.productId.Split('d')[0] == days.ToString())
            {
                return new ProductInfo() { formattedPrice = item.price, productIdentifier = item.productId, currencyCode = item.priceCurrencyCode };
            }
        }
        Debuger.LogError("Can't StoreKitProduct: " + days);
        return null;
    }

	//根据产品id获取 宝石数
	public static int GetGemByProductId(string product_id){
		int gem = 0;
		if (product_id.Contains("g")){
            int.TryParse(product_id.Split('g')[0], out gem);
		}
		
		gem = ProductGemToRealGems(gem);
		return gem;
	}
	/// <summary>
	/// True when the id contains a 'd' anywhere, which holds for every day product and for none of
	/// the gem ids in the lists below.
	/// </summary>
	public static bool IsSubScriptProduct(string product_id){
		if (product_id.Split('d').Length > 1){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Maps the number in a gem product id to the gems granted. Unlisted values are multiplied by
	/// ten and logged, so 10 gives 100 and 375 gives 3750.
	/// </summary>
	static private int ProductGemToRealGems(int gem){
		switch(gem){
		case 50:
			gem = 500;
			break;
		case 100:
			gem = 1100;
			break;
		case 240:
			gem = 2500;
			break;
		case 665:
			gem = 7500;
			break;
		case 1600:
			gem = 18000;
			break;
		default:
			gem = gem * 10;
			Debug.LogError("Gem id : " + gem + " not use now!");
			break;
		}
		return gem;
	}
	/// <summary>
	/// Inverse of ProductGemToRealGems for the five listed amounts. Other amounts use integer
	/// division by ten, so 3750 gives "375" and 105 gives "10".
	/// </summary>
	static private string RealGemToProductGems(int gem){
		string product_gem;
		switch(gem){
		case 500:
			product_gem = "50";
			break;
		case 1100:
			product_gem = "100";
			break;
		case 2500:
			product_gem = "240";
			break;
		case 7500:
			product_gem = "665";
			break;
		case 18000:
			product_gem = "1600";
			break;
		default:
			product_gem = (gem/10).ToString();
			Debug.LogError("Gem id : " + product_gem + " not use now!");
			break;
		}
		return product_gem;
	}
	
    /// <summary>
    /// instant_id goes as the second argument of GoogleIAB.purchaseProduct. purchaseSuccessful
    /// reads the developerPayload as two '_'-separated numbers, the same shape as "0_0".
    /// </summary>
    public static void Purchase(string productIdentifier, string instant_id = "0_0")
    {
        Debug.LogError("[IAP_TRACK]Purchase");
        Debug.LogError("[IAP_TRACK]productIdentifier " + productIdentifier);
        // The price lookup only feeds the operate log; the purchase goes ahead even when the id is
        // not in m_product_list.
        ProductInfo productInfo = GetProductById(productIdentifier);
		if(productInfo != null){
            LogUtil.OperateLog("[IAP_TRACK]IAP_PLUG_PURCHASE:" + productIdentifier + ",price:" + productInfo.formattedPrice + ",code:" + productInfo.currencyCode);
		}
		else{
            LogUtil.OperateLog("[IAP_TRACK]IAP_PLUG_PURCHASE:" + productIdentifier);
		}
        // hasReceivedEvent turns true only after an inventory reply with at least one SKU, so
        // nothing is sent to the store before products are known.
        if (hasReceivedEvent)
        {
            Debug.LogError("[IAP_TRACK]purchaseProduct " + productIdentifier);
            // When buying a subscription other than the one recorded as owned, the owned id goes
            // as the third argument. Otherwise, and for every gem product, an empty string is
            // passed.
            if(IsSubScriptProduct(productIdentifier) && m_cur_sub_product_id != productIdentifier)
            {
                GoogleIAB.purchaseProduct(productIdentifier, instant_id, m_cur_sub_product_id);
            }
            else
            {
                GoogleIAB.purchaseProduct(productIdentifier, instant_id, string.Empty);
            }
		}
        else
        {
            // Without inventory the purchase fails at once. The inventory is re-queried only when
            // a failure callback is set and billing is supported, so a later call can get through.
            if (purchaseFailedCallBack != null)
            {
                if (GoogleIAB.isBillingSupported())
                {
                    GoogleIAB.queryInventory(m_real_product_id);
                }
                purchaseFailedCallBack("PURCHASE_CALL_Don't have Recieve event.");
            }
        }
    }

	/// <summary>
	/// False both before the inventory arrives and after Clear sets the list to null.
	/// </summary>
	public static bool IsProductListValid(){
		return !(m_product_list == null || m_product_list.Count == 0);
	}
	
	/// <summary>
	/// hasRegistEvent guards handler registration so repeated calls don't subscribe twice.
	/// Registration happens before GoogleIAB.init, so billingSupportedEvent is caught, and
	/// m_real_product_id must be chosen here before any inventory query sends it.
	/// </summary>
	public static void Init(){
		if(!hasRegistEvent)
		{
			hasRegistEvent = true;
			Debuger.LogError("Iap Regist Event");

			GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent += productListReceivedEvent;
			GoogleIABManager.queryInventoryFailedEvent += productListRequestFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += productPurchaseAwaitingConfirmationEvent;
			GoogleIABManager.purchaseSucceededEvent += purchaseSuccessful;
			GoogleIABManager.purchaseFailedEvent += purchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
			if (Const.IS_RELEASE){
				m_real_product_id = m_product_id;
			}else{
				m_real_product_id = m_debug_product_id;
			}
		}
		InitIapDelegate();
    }

	/// <summary>
	/// m_can_init_iab is cleared here and set back only when an inventory query succeeds or fails,
	/// so no second init starts while one cycle is in progress.
	/// </summary>
	public static void InitIapDelegate(){
		if( m_can_init_iab ){
			m_can_init_iab = false;
            GoogleIAB.init(m_public_key);
		}
	}
	
	private static void SetFakeProductList(){
		Debug.LogError("--------------- init product_list.");
		m_product_list = new List<GoogleSkuInfo> ();
		
		GoogleSkuInfo info = new GoogleSkuInfo(m_real_product_id[0], "US$0.99");
		m_product_list.Add(info);
		info = new GoogleSkuInfo(m_real_product_id[1], "US$4.99");
		m_product_list.Add(info);
		info = new GoogleSkuInfo(m_real_product_id[2], "US$9.99");
		m_product_list.Add(info);
		info = new GoogleSkuInfo(m_real_product_id[3], "US$19.99");
		m_product_list.Add(info);
		info = new GoogleSkuInfo(m_real_product_id[4], "US$49.99");
		m_product_list.Add(info);
		info = new GoogleSkuInfo(m_real_product_id[5], "US$99.99");
		m_product_list.Add(info);
		info = new GoogleSkuInfo(m_real_product_id[6], "US$19.99");
		m_product_list.Add(info);
		info = new GoogleSkuInfo(m_real_product_id[7], "US$19.99");
		m_product_list.Add(info);

        if (!Const.IS_RELEASE)
		{
            info = new GoogleSkuInfo(m_real_product_id[8], "US$19.99");
            m_product_list.Add(info);
            info = new GoogleSkuInfo(m_real_product_id[9], "US$19.99");
            m_product_list.Add(info);
            info = new GoogleSkuInfo(m_real_product_id[10], "US$19.99");
            m_product_list.Add(info);
            info = new GoogleSkuInfo(m_real_product_id[11], "US$19.99");
            m_product_list.Add(info);
		}
	}
	
	/// <summary>
	/// Undoes Init's subscriptions using the same handler methods and drops the product list, so
	/// the next Init registers again.
	/// </summary>
	public static void Clear()
    {
		if(hasRegistEvent)
		{
			hasRegistEvent = false;
			Debuger.LogError("Iap UnRegist Event");
			GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent -= productListReceivedEvent;
			GoogleIABManager.queryInventoryFailedEvent -= productListRequestFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= productPurchaseAwaitingConfirmationEvent;
			GoogleIABManager.purchaseSucceededEvent -= purchaseSuccessful;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
			m_product_list = null;
		}
	}

	/// <summary>
	/// Records support in the plugin, then asks for the inventory of m_real_product_id only if no
	/// products are loaded yet.
	/// </summary>
	private static void billingSupportedEvent()
	{
        GoogleIAB.setBillingSupported(true);
        if ((m_product_list == null || m_product_list.Count == 0))
        {
            Debug.Log("queryInventory list:" + m_real_product_id.Length);
            GoogleIAB.queryInventory(m_real_product_id);
        }
	}
	
	private static void billingNotSupportedEvent (string error)
	{
        GoogleIAB.setBillingSupported(false);
		Debug.Log ("billingNotSupportedEvent: " + error);
	}

	private static void productListReceivedEvent (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{			
		IOSPurchaseHelper.RequestIapProdectListSuc ();
		Debug.Log ("productListReceivedEvent. total products received: " + skus.Count );
		// An empty SKU list leaves the old list and hasReceivedEvent untouched, so Purchase stays
		// blocked until a non-empty reply arrives.
		if (skus.Count > 0)
		{
			foreach (GoogleSkuInfo skuInfo in skus)
			{
				Debug.Log (skuInfo.ToString() + "\n");
			}
			hasReceivedEvent = true;
			m_product_list = skus;
		}

		if(purchases.Count > 0)
		{
			foreach (GooglePurchase purchase in purchases) 
			{
                // Owned gem products are consumed so they can be bought again, and each success
                // reaches the outside callback through consumePurchaseSucceededEvent. A
                // subscription is only remembered, and only when its state is Purchased.
                if (!IsSubScriptProduct(purchase.productId))
                {
                    GoogleIAB.consumeProduct(purchase.productId);
                }
                else if(purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
                {
                    m_cur_sub_product_id = purchase.productId;
                }
			}
		}
		// The outside callback takes List<object>, so both lists are copied element by element.
		List<object> list = new List<object> ();
		foreach (GooglePurchase purchase in purchases) 
		{
			list.Add(purchase);
		}
		List<object> skusList = new List<object> ();
		foreach (GoogleSkuInfo item in skus) 
		{
			skusList.Add(item);
		}
		if(receivedEventCallBack != null)
		{
			receivedEventCallBack(list, skusList);
		}
		// Re-allows InitIapDelegate now that this query cycle has finished.
		m_can_init_iab = true;
	}
	
	private static void productListRequestFailed (string error)
	{
		Debug.Log("productListRequestFailed. : " + error);
		IOSPurchaseHelper.RequestIapProductList();
		if(receivedFailEventCallBack != null)
		{
			receivedFailEventCallBack(error);
		}
		// A failed query re-allows InitIapDelegate too, so a later Init can retry.
		m_can_init_iab = true;
	}
	
	private static void productPurchaseAwaitingConfirmationEvent (string purchaseData, string signature)
	{
		Debug.Log ("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
	}
	
	private static void purchaseSuccessful (GooglePurchase purchase)
	{
        Debug.LogError("[IAP_TRACK]PURCHASE_SUCC_" + purchase.ToString());
		string developerPayload = purchase.developerPayload as string;
		// The payload is split on '_'. With two or more parts, the first two are parsed into the
		// promotion and project ids, so "0_0" gives 0 and 0; with fewer parts, neither is set
		// here.
		string[] infoList = developerPayload.Split('_');
		int step = 2;
		IapPurchase.IapLocalBrief local_IapLocalBrief;
        local_IapLocalBrief = new IapPurchase.IapLocalBrief();
		if(infoList.Length >= 2)
		{
            long.TryParse(infoList[0], out local_IapLocalBrief.m_promotion_id);
            long.TryParse(infoList[1], out local_IapLocalBrief.m_project_id);

		}
        local_IapLocalBrief.user_id = UtilUserData.GetUserId();
        local_IapLocalBrief.m_transaction_id = purchase.purchaseToken;
        local_IapLocalBrief.m_gem_num = GetGemByProductId(purchase.productId);
        local_IapLocalBrief.m_product_id = purchase.productId;
        local_IapLocalBrief.m_receipt = purchase.purchaseToken;
		int code = 10105;
        local_IapLocalBrief.m_error_code = code;
        local_IapLocalBrief.m_step = step;
        local_IapLocalBrief.m_is_retry = false;
        local_IapLocalBrief.m_purchase_token = purchase.purchaseToken;
        local_IapLocalBrief.m_package_name = purchase.packageName;
        // Sandbox is flagged 1 when the purchase has no orderId, else 0.
        local_IapLocalBrief.m_sand_box = string.IsNullOrEmpty(purchase.orderId) ? 1 : 0;
        local_IapLocalBrief.m_is_subscript = IsSubScriptProduct(local_IapLocalBrief.m_product_id );
        // The record is written before any consume, so it exists even if the consume later fails.
        IapPurchase.RecordLocalData(local_IapLocalBrief);

        // Gem products report success only after consumption, through
        // consumePurchaseSucceededEvent. Subscriptions are never consumed here; each one becomes
        // the current subscription and reports success directly.
        if (!local_IapLocalBrief.m_is_subscript)
        {
            GoogleIAB.consumeProduct(purchase.productId);
        }
        else
        {
            m_cur_sub_product_id = purchase.productId;
            if (purchaseSuccessCallBack != null)
            {
                purchaseSuccessCallBack(purchase);
            }
        }
	}

	private static void purchaseFailed (string error, int response)
	{
		// The response code is only logged; the outside callback receives the error text alone.
		Debug.Log ("PURCHASE_FAILED_" + error + "_response_" + response);
		
		if(purchaseFailedCallBack != null)
		{
			purchaseFailedCallBack(error);
		}
	}

	private static void consumePurchaseSucceededEvent(object purchase)
	{
        Debug.LogError("[IAP_TRACK]consumePurchaseSucceededEvent");
        // Second half of the consume path, started either in purchaseSuccessful or in the
        // inventory handler, so consumes of leftover purchases also reach the success callback.
        if (purchaseSuccessCallBack != null)
        {
            purchaseSuccessCallBack(purchase);
        }
        Debug.Log("consumePurchaseSucceededEvent: " + purchase.ToString());
	}

	private static void consumePurchaseFailedEvent(string error)
	{
        Debug.LogError("[IAP_TRACK]consumePurchaseFailedEvent" + error);
        // A failed consume goes to the same failure callback as a failed purchase.
        if (purchaseFailedCallBack != null)
        {
            purchaseFailedCallBack(error);
        }
		Debug.Log ("consumePurchaseFailedEvent: " + error);
	}

	/// <summary>
	/// Exact-id check against the loaded SKUs; false while no list is loaded.
	/// </summary>
	public static bool HasProduct(string product_id)
	{
		if (m_product_list == null)
		{
			return false;
		}
		foreach (GoogleSkuInfo item in m_product_list)
		{
			if(item.productId == product_id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns "0" when the id isn't loaded, otherwise the store's formatted price text.
	/// </summary>
	public static string GetProductFormattedPrice(string product_id)
	{
		string str = "0";
		ProductInfo info = GetProductById (product_id);
		if (info != null) {
			str = info.formattedPrice;
		}
		return str;
	}

	/// <summary>
	/// Builds one line for each of up to n newest entries in iap_info.txt, newest first, counting
	/// back from the last key. With 5 keys and n = 3 it reads indices 4, 3 and 2; when n exceeds
	/// the key count, the extra iterations add nothing.
	/// </summary>
	public static string GetIapBoughtBrief(int n)
	{
        string result = string.Empty;
        string localFile = Util.GetPersistentDataPath() + "iap_info.txt";
        if (!System.IO.File.Exists(localFile))
        {
            return string.Empty;
        }
        string text = string.Empty;
        text = CFileUtil.LoadFile(localFile);
        text = ExternalLib.DecryptString(text);
        JSONObject parse = new JSONObject(text);
        // A file whose decrypted text is not a valid JSON table is deleted, and an empty string is
        // returned.
        if (JSONObject.IsValid(parse) && parse.IsTable())
        {
            for (int i = 0; i < n; i++)
            {

                if (parse.keys_count - i > 0)
                {
                    JSONObject temp = parse[parse.keys_count - 1 - i];
                    result += "time:" + temp["game_time"];
                    result += ",gem:" + temp["gem_num"];
                    result += ",trans_id:" + temp["transaction_id"];
                    result += ",product:" + temp["product_id"];
                    result += ",project:" + temp["project_id"] + "\n";
                }
            }
        }
        else
        {
            //delete file;
            CFileUtil.DeleteFile(localFile);
        }
		return result;
	}

    /// <summary>
    /// Maps in-game gem amounts to a fixed price value, with 0.99 for any amount not listed, so
    /// both 100 and an unlisted 42 give 0.99.
    /// </summary>
    public static float RealGemsToPrice(int currentBuyGemsNum)
    {
        float fPrice = 0;
        switch (currentBuyGemsNum)
        {
            case 100:
                fPrice = 0.99f;
                break;
            case 500:
                fPrice = 4.99f;
                break;
            case 1100:
                fPrice = 9.99f;
                break;
            case 2500:
                fPrice = 19.99f;
                break;
            case 3750:
                fPrice = 29.99f;
                break;
            case 7500:
                fPrice = 49.99f;
                break;
            case 18000:
                fPrice = 99.99f;
                break;
            default:
                fPrice = 0.99f;
                break;
        }

        return fPrice;
    }
	#region 成员
	private static string m_public_key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	/// <summary>
	/// Release ids; the "gems2" ids are read by the gem helpers and the "days" ids by the day
	/// helpers above.
	/// </summary>
	private static string[] m_product_id = new string[]{"10gems2", "50gems2", "100gems2", "240gems2", "665gems2", "1600gems2", "30days", "37days"};
    /// <summary>
    /// Debug ids, used when Const.IS_RELEASE is false; the 1xxx, 2xxx and 3xxx day ids match the
    /// offsets added in GetProductByDays.
    /// </summary>
    private static string[] m_debug_product_id = new string[] { "10gems2", "50gems2", "100gems2", "240gems2", "375gems2", "665gems2", "1600gems2", "2030days", "2037days", "1030days", "1037days", "3030days", "3037days" };
	/// <summary>
	/// Empty until Init picks one of the two lists above; every inventory query sends this array.
	/// </summary>
	public static string[] m_real_product_id = new string[]{};

    /// <summary>
    /// Subscription seen as owned, set from inventory or from a successful subscription purchase;
    /// empty when there is none.
    /// </summary>
    public static string m_cur_sub_product_id = string.Empty;
	
	/// <summary>
	/// SKUs from the last non-empty inventory reply; null before that reply and after Clear.
	/// </summary>
	public static List<GoogleSkuInfo> m_product_list = null;
	
	/// <summary>
	/// Set once inventory returns products; it gates Purchase.
	/// </summary>
	private static bool hasReceivedEvent = false;
	private static bool hasRegistEvent = false;
	/// <summary>
	/// True while GoogleIAB.init may be called.
	/// </summary>
	private static bool m_can_init_iab = true;

	#endregion
}
