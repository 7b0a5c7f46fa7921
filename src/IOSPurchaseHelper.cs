/*
 * Hosts the coroutines that drive in-app purchase work, because IapPurchase's static coroutines
 * need a MonoBehaviour to run on. Each wrapper clears a static flag on IapPurchase, waits for the
 * inner coroutine, then sets the flag again, so other code can poll whether init, a purchase or a
 * delayed resend is still running. Product-list queries run on a separate polling loop that two
 * static flags drive.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class IOSPurchaseHelper : MonoBehaviour
{
	/// <summary>
	/// Starts init and the product-list poll side by side. The poll does nothing until
	/// RequestIapProductList sets the request flag.
	/// </summary>
	public void InitIapUtil()
	{
		base.StartCoroutine(this.InitIapUtilHelper());
		base.StartCoroutine(this.RequestProductList());
	}

	public void Purchase(string product_id, long instant_id = 0L, long project_id = 0L, bool retry = false, int uid = 0, long gem_seq = 0L, int gem_num = -1)
	{
		base.StartCoroutine(this.PurchaseHelper(product_id, instant_id, project_id, retry, uid, gem_seq, gem_num));
	}

	private IEnumerator PurchaseHelper(string product_id, long instant_id = 0L, long project_id = 0L, bool retry = false, int uid = 0, long gem_seq = 0L, int gem_num = -1)
	{
		IapPurchase.m_last_purchase_over = false;
		yield return base.StartCoroutine(IapPurchase.Purchase(product_id, instant_id, project_id, retry, uid, gem_seq, gem_num));
		// Set however the purchase ended (success, failure or timeout), so it signals only that
		// the purchase finished.
		IapPurchase.m_last_purchase_over = true;
		yield break;
	}

	private IEnumerator InitIapUtilHelper()
	{
		IapPurchase.m_init_over = false;
		yield return base.StartCoroutine(IapPurchase.InitIapUtil());
		IapPurchase.m_init_over = true;
		yield break;
	}

	private IEnumerator RequestProductList()
	{
		// Checks every two seconds until RequestIapProdectListSuc sets m_iap_init. Each request
		// flag is consumed once, and if billing is unsupported the request is dropped rather than
		// retried.
		while (!IOSPurchaseHelper.m_iap_init)
		{
			if (IOSPurchaseHelper.m_need_request)
			{
				IOSPurchaseHelper.m_need_request = false;
				if (GoogleIAB.isBillingSupported())
				{
					GoogleIAB.queryInventory(IapUtil.m_real_product_id);
				}
			}
			yield return new WaitForSeconds(2f);
		}
		yield break;
	}

	public static void RequestIapProductList()
	{
		IOSPurchaseHelper.m_need_request = true;
	}

	public static void RequestIapProdectListSuc()
	{
		IOSPurchaseHelper.m_iap_init = true;
	}

	public IEnumerator CheckExceptionPurchase(IapGem iap_gem)
	{
		IapPurchase.m_is_delay_purchasing = true;
		yield return base.StartCoroutine(IapPurchase.DelayServerPuchase(iap_gem));
		IapPurchase.m_is_delay_purchasing = false;
		yield break;
	}

	private static IOSPurchaseHelper m_instance;

	private static readonly float CHECK_INTERVAL = 180f;

	private static bool m_iap_init = false;

	private static bool m_need_request = false;
}
