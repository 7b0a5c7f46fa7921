/*
 * Runs the in-app purchase flow: store initialization, the store purchase itself, reporting the
 * resulting transaction to the game server, and resending locally stored purchase records.
 * Purchase moves through IAP_PURCHASE_STEP values held in m_purchase_step, keeps the store
 * transaction in m_cur_transaction and leaves a numeric status in m_error_code for
 * GetLastErrorCode. Local records live in one encrypted JSON file keyed by transaction id:
 * RecordLocalData adds a record, DeleteLocalData removes one, and DelayServerPuchase resends the
 * first. The Async* entry points start these coroutines on an IOSPurchaseHelper attached to the
 * manager object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Prime31;
using UnityEngine;

public class IapPurchase
{
	/// <summary>
	/// True only while Purchase waits for the server reply.
	/// </summary>
	public static bool IsRegularSending
	{
		get
		{
			return IapPurchase.m_is_regular_sending;
		}
		set
		{
			IapPurchase.m_is_regular_sending = value;
		}
	}

	public static void AsyncDelayPurchase(IapGem iap_gem)
	{
		// Coroutines need a MonoBehaviour host, so the helper component is fetched, or created if
		// absent. AsyncInitIapUtil and AsyncPurchase use the same pattern.
		IOSPurchaseHelper iosPurchaseHelper = Manager.GetManagerObj().GetComponent<IOSPurchaseHelper>();
		if (iosPurchaseHelper == null)
		{
			iosPurchaseHelper = Manager.GetManagerObj().AddComponent<IOSPurchaseHelper>();
		}
		iosPurchaseHelper.StartCoroutine(iosPurchaseHelper.CheckExceptionPurchase(iap_gem));
	}

	public static int GetLastErrorCode()
	{
		return IapPurchase.m_error_code;
	}

	public static bool CanPurchase()
	{
		return IapUtil.IsProductListValid();
	}

	public static void AsyncInitIapUtil()
	{
		IOSPurchaseHelper iosPurchaseHelper = Manager.GetManagerObj().GetComponent<IOSPurchaseHelper>();
		if (iosPurchaseHelper == null)
		{
			iosPurchaseHelper = Manager.GetManagerObj().AddComponent<IOSPurchaseHelper>();
		}
		iosPurchaseHelper.InitIapUtil();
	}

	public static bool GetInitOver()
	{
		return IapPurchase.m_init_over;
	}

	public static IEnumerator InitIapUtil()
	{
		IapPurchase.m_error_code = 0;
		// Init runs only when no valid product list is loaded yet.
		if (!IapUtil.IsProductListValid())
		{
			int has_init_finish = 0;
			// The callbacks write a captured local: 1 on success, -1 on failure, and 0 means no
			// answer yet.
			IapUtil.receivedEventCallBack = delegate(List<object> purchases, List<object> skus)
			{
				Debug.Log("[purchases:]" + (skus.ToString() ?? ""));
				has_init_finish = 1;
			};
			IapUtil.receivedFailEventCallBack = delegate(string error)
			{
				has_init_finish = -1;
			};
			IapUtil.Init();
			// Waits at most 15 real-time seconds, checking once per frame. realtimeSinceStartup
			// ignores Time.timeScale, so a paused game still times out, and on timeout the
			// coroutine just ends.
			float apple_end_time = Time.realtimeSinceStartup + 15f;
			while (Time.realtimeSinceStartup < apple_end_time && has_init_finish == 0)
			{
				yield return null;
			}
			if (has_init_finish == -1)
			{
				yield break;
			}
			IapPurchase.m_error_code = 0;
		}
		yield break;
	}

	public static IEnumerator Purchase(string product_id, long instant_id = 0L, long project_id = 0L, bool retry = false, int uid = 0, long gem_seq = 0L, int gem_num = -1)
	{
		LogUtil.OperateLog("[IAP_TRACK]" + "buy item:" + product_id + ", instant_id:" + instant_id + ", project_id:" + project_id);
		TelnoNex.TrackMATAction(57);
		Debug.LogError("[IAP]Purchase id" + product_id + "instant_id" + instant_id + "project_id" + project_id);
		// Default status if the product list is invalid. Later steps overwrite it: 10104 or 10110
		// on store failure, 10105 while the server step runs, and 0 on server success.
		IapPurchase.m_error_code = 10102;
		if (!IapUtil.IsProductListValid())
		{
			yield break;
		}
		Hashtable param = new Hashtable();
		// With retry set, the store step is skipped and the server step reuses m_cur_transaction
		// from an earlier purchase, so that field must already be set. On any platform other than
		// the editor or Android, the store step is skipped as well.
		if (!retry)
		{
			// In the editor, a fake transaction is built from game time and uid so the server step
			// can run without a store.
			if (Application.platform == RuntimePlatform.OSXEditor)
			{
				IapPurchase.m_purchase_step = IapPurchase.IAP_PURCHASE_STEP.SEND_APPLE_END;
				string packageName = TimerManager.GameTime().ToString() + uid;
				string purchase_token = "editor-test" + TimerManager.GameTime().ToString();
				Dictionary<string, object> dic = new Dictionary<string, object>
				{
					{
						"productId",
						product_id
					},
					{
						"packageName",
						packageName
					},
					{
						"purchaseToken",
						purchase_token
					}
				};
				IapPurchase.m_cur_transaction = new GooglePurchase(dic);
				yield return new WaitForSeconds(2f);
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				int apple_result = 0;
				IapPurchase.m_purchase_step = IapPurchase.IAP_PURCHASE_STEP.SEND_APPLE_BEGIN;
				IapUtil.purchaseFailedCallBack = delegate(string error)
				{
					Debug.LogError("[IAP_TRACK]error:" + error);
					IapPurchase.m_error_code = 10104;
					apple_result = -1;
					// A cancel message yields 10110 instead of 10104, so callers can tell a
					// cancellation from other store errors.
					bool flag = error.Contains("User canceled");
					if (flag)
					{
						IapPurchase.m_error_code = 10110;
					}
					LogUtil.OperateLog("[IAP_TRACK]purchaseFailedCallBack:" + error);
					LogUtil.OperateLog("[IAP_TRACK]PURCHASE_APPLE_ERROR:" + product_id);
					TelnoNex.TrackMATAction(59);
				};
				IapUtil.purchaseSuccessCallBack = delegate(object transaction)
				{
					Debug.LogError("[IAP_TRACK]consumeSuccessCallBack2");
					IapPurchase.m_purchase_step = IapPurchase.IAP_PURCHASE_STEP.SEND_APPLE_END;
					IapPurchase.m_cur_transaction = (GooglePurchase)transaction;
					apple_result = 1;
					LogUtil.OperateLog("[IAP_TRACK]purchaseSuccessCallBack:" + IapPurchase.m_cur_transaction.productId);
				};
				// The second argument joins both ids; for example, instant_id 5 and project_id 12
				// give "5_12".
				IapUtil.Purchase(product_id, instant_id.ToString() + "_" + project_id.ToString());
				// Waits up to 600 real-time seconds for either callback. A timeout leaves the
				// result at 0, which ends the coroutine the same way a failure does.
				float apple_end_time = Time.realtimeSinceStartup + 600f;
				while (Time.realtimeSinceStartup < apple_end_time && apple_result == 0)
				{
					Debug.LogError("[IAP_TRACK]apple_result =" + apple_result);
					yield return null;
				}
				if (apple_result != 1)
				{
					Debug.LogError("[IAP_TRACK]apple_result =" + apple_result);
					yield break;
				}
			}
		}
		Debug.LogError("[IAP_TRACK]send to service");
		int server_result = 0;
		IapPurchase.m_purchase_step = IapPurchase.IAP_PURCHASE_STEP.SEND_SERVER_BEGIN;
		IapPurchase.IapLocalBrief ilb = default(IapPurchase.IapLocalBrief);
		ilb.user_id = uid;
		ilb.m_seq_no = gem_seq;
		ilb.m_promotion_id = instant_id;
		ilb.m_project_id = project_id;
		ilb.m_transaction_id = IapPurchase.m_cur_transaction.purchaseToken;
		// A gem_num of zero or less, including the default -1, means the count is looked up from
		// the product id.
		ilb.m_gem_num = ((gem_num <= 0) ? IapUtil.GetGemByProductId(IapPurchase.m_cur_transaction.productId) : gem_num);
		ilb.m_product_id = IapPurchase.m_cur_transaction.productId;
		ilb.m_receipt = IapPurchase.m_cur_transaction.purchaseToken;
		// Also copied into the brief, so a record saved from this brief carries the in-progress
		// status along with step SEND_SERVER_BEGIN (2).
		IapPurchase.m_error_code = 10105;
		ilb.m_error_code = IapPurchase.m_error_code;
		ilb.m_step = (int)IapPurchase.m_purchase_step;
		ilb.m_is_retry = retry;
		ilb.m_purchase_token = IapPurchase.m_cur_transaction.purchaseToken;
		ilb.m_package_name = IapPurchase.m_cur_transaction.packageName;
		// An empty order id marks the transaction as sandbox (1); otherwise it is sent as 0.
		ilb.m_sand_box = (string.IsNullOrEmpty(IapPurchase.m_cur_transaction.orderId) ? 1 : 0);
		ilb.m_is_subscript = IapUtil.IsSubScriptProduct(ilb.m_product_id);
		IapPurchase.IsRegularSending = true;
		NetReq mdnp = IapPurchase.ServerPurchase(ilb);
		NetSocketProtocol.AddRequest(mdnp);
		// Waits up to 120 real-time seconds for the reply.
		float server_end_time = Time.realtimeSinceStartup + 120f;
		while (Time.realtimeSinceStartup < server_end_time)
		{
			if (mdnp.isDone)
			{
				// Here -1 only means a reply arrived, whether it succeeded or not. The flag stays
				// 0 only on timeout, which is what the log check below relies on.
				server_result = -1;
				if (mdnp.m_err_code == 0)
				{
					IapPurchase.ServerPurchaseSucCallBack(ilb);
				}
				else
				{
					// For these server codes the local record is dropped, so DelayServerPuchase
					// will not resend it. Other errors keep the record for a later resend.
					if (mdnp.m_err_code == 30001 || mdnp.m_err_code == 31009 || (mdnp.m_err_code >= 31100 && mdnp.m_err_code <= 31199))
					{
						IapPurchase.DeleteLocalData(ilb);
					}
					IapPurchase.ServerPurchaseFailCallBack(ilb);
				}
				break;
			}
			yield return null;
		}
		IapPurchase.IsRegularSending = false;
		if (server_result == 0)
		{
			LogUtil.OperateLog("[IAP_TRACK]purchase svr timeout");
		}
		yield break;
	}

	/// <summary>
	/// Marks the step as finished, removes the local record, clears the error code, and reports
	/// tracking and revenue, converting the gem count to a USD price.
	/// </summary>
	private static void ServerPurchaseSucCallBack(IapPurchase.IapLocalBrief ilb)
	{
		IapPurchase.m_purchase_step = IapPurchase.IAP_PURCHASE_STEP.SEND_SERVER_END;
		ilb.m_step = (int)IapPurchase.m_purchase_step;
		IapPurchase.DeleteLocalData(ilb);
		IapPurchase.m_error_code = 0;
		IapPurchase.trackPurchase(ilb.m_gem_num);
		LogManager.DebugLog("server purchase successfully");
		LogUtil.OperateLog("[IAP_TRACK]PURCHASE_SUCCESS:" + ilb.m_product_id);
		Dictionary<string, object> dictionary = new Dictionary<string, object>
		{
			{
				"gems",
				ilb.m_gem_num
			}
		};
		string currencyCode = "USD";
		float amount = IapUtil.RealGemsToPrice(ilb.m_gem_num);
		FlurryStat.LogPurchase(amount, currencyCode, dictionary);
	}

	private static void ServerPurchaseFailCallBack(IapPurchase.IapLocalBrief ilb)
	{
		LogManager.DebugLog("server purchase failed");
		LogUtil.OperateLog("[IAP_TRACK]PURCHASE_SERVER_ERROR:" + ilb.m_product_id);
	}

	/// <summary>
	/// Builds the same request as ServerPurchase, but with the action "operate_gem_recharge" for
	/// one-time products. Subscriptions get the identical "iap_subscription" request in both
	/// methods.
	/// </summary>
	private static NetReq PostPurchase(IapPurchase.IapLocalBrief ilb)
	{
		if (!ilb.m_is_subscript)
		{
			NetReq netReq = new NetReq(Const.s_iap_url, "operate_gem_recharge", 0);
			IapPurchase.FillNetParam(ref netReq, ilb);
			return netReq;
		}
		NetReq netReq2 = new NetReq(Const.s_iap_url, "iap_subscription", 0);
		netReq2.AddParam("key0", ilb.m_gem_num.ToString());
		netReq2.AddParam("key1", ilb.m_project_id.ToString());
		netReq2.AddParam("purchase_token", ilb.m_purchase_token);
		netReq2.AddParam("package_name", ilb.m_package_name);
		netReq2.AddParam("subscription_id", ilb.m_product_id);
		return netReq2;
	}

	public static IEnumerator DelayServerPuchase(IapGem iap_gem)
	{
		// Only the first key of the stored object is tried per call; any other records wait for
		// later calls.
		string file_path = IapPurchase.GetLocalDataPath();
		if (File.Exists(file_path))
		{
			JSONObject iap_json = null;
			try
			{
				string file_content = CFileUtil.LoadFile(file_path);
				file_content = IapPurchase.DecryptUserInfo(file_content);
				iap_json = new JSONObject(file_content);
			}
			catch (Exception ex)
			{
				if (ex != null && ex.StackTrace != null)
				{
					Debug.LogError(ex.StackTrace);
				}
				else
				{
					Debug.LogError("Unknow Exception!");
				}
			}
			// A decrypt or parse failure leaves iap_json null or not an object, and in that case
			// the file is deleted.
			if (!JSONObject.IsObject(iap_json))
			{
				CFileUtil.DeleteFile(file_path);
				iap_json = new JSONObject(JSONObject.Type.OBJECT);
			}
			else
			{
				LogManager.DebugLog("delay server purchase valid json. count = " + iap_json.keys_count);
				if (iap_json.keys_count > 0)
				{
					string transaction_id = iap_json.keys[0];
					IapPurchase.IapLocalBrief ilb = default(IapPurchase.IapLocalBrief);
					if (IapPurchase.ParseIapLocal(iap_json[transaction_id], ref ilb))
					{
						LogManager.DebugLog("purchase " + transaction_id + " ; json: " + iap_json[transaction_id]);
						// Only records whose step is 2 (SEND_SERVER_BEGIN) are resent; all others
						// are left untouched.
						if (ilb.m_step == 2)
						{
							NetReq mdnp = IapPurchase.PostPurchase(ilb);
							int server_result = 0;
							NetSocketProtocol.AddRequest(mdnp);
							// Waits up to 15 real-time seconds. On timeout, server_result stays 0
							// and the record is kept.
							float server_end_time = Time.realtimeSinceStartup + 15f;
							while (Time.realtimeSinceStartup <= server_end_time)
							{
								if (mdnp.isDone)
								{
									if (mdnp.m_err_code == 0)
									{
										server_result = 1;
									}
									else
									{
										server_result = -1;
									}
									break;
								}
								yield return null;
							}
							if (server_result == -1)
							{
								LogManager.DebugLog("iap delay purchase failed:" + mdnp.m_err_code);
								// Error 10000 or a non-positive code keeps the record for another
								// try; any other positive code drops it.
								if (mdnp.m_err_code > 0 && mdnp.m_err_code != 10000)
								{
									IapPurchase.DeleteLocalData(ilb);
								}
							}
							else if (server_result == 1)
							{
								LogManager.DebugLog("iap delay purchase successfully");
								// Hands the granted gem count back to the caller through the
								// shared IapGem.
								iap_gem.m_gem_num = ilb.m_gem_num;
								IapPurchase.DeleteLocalData(ilb);
							}
						}
					}
				}
			}
		}
		yield break;
	}

	private static NetReq ServerPurchase(IapPurchase.IapLocalBrief ilb)
	{
		Debug.LogError("[IAP_TRACK]ServerPurchase");
		if (!ilb.m_is_subscript)
		{
			NetReq netReq = new NetReq(Const.s_iap_url, "gem_recharge", 0);
			IapPurchase.FillNetParam(ref netReq, ilb);
			return netReq;
		}
		NetReq netReq2 = new NetReq(Const.s_iap_url, "iap_subscription", 0);
		netReq2.AddParam("key0", ilb.m_gem_num.ToString());
		netReq2.AddParam("key1", ilb.m_project_id.ToString());
		netReq2.AddParam("purchase_token", ilb.m_purchase_token);
		netReq2.AddParam("package_name", ilb.m_package_name);
		netReq2.AddParam("subscription_id", ilb.m_product_id);
		return netReq2;
	}

	public static void AsyncPurchase(string product_id, long instant_id = 0L, long project_id = 0L, bool retry = false, int uid = 0, long gem_seq = 0L, int gem_num = -1)
	{
		IOSPurchaseHelper iosPurchaseHelper = Manager.GetManagerObj().GetComponent<IOSPurchaseHelper>();
		if (iosPurchaseHelper == null)
		{
			iosPurchaseHelper = Manager.GetManagerObj().AddComponent<IOSPurchaseHelper>();
		}
		iosPurchaseHelper.Purchase(product_id, instant_id, project_id, retry, uid, gem_seq, gem_num);
	}

	public static bool GetLastPurchaseStatus()
	{
		return IapPurchase.m_last_purchase_over;
	}

	/// <summary>
	/// Parameter map for one-time purchases: key0 gems, key1 sequence number, key2 always "0", key3
	/// transaction id, key4 promotion id, key5 project id. Purchase fills the transaction id with
	/// the purchase token, so key3 and purchase_token match there.
	/// </summary>
	private static void FillNetParam(ref NetReq mdnp, IapPurchase.IapLocalBrief ilb)
	{
		mdnp.AddParam("key0", ilb.m_gem_num.ToString());
		mdnp.AddParam("key1", ilb.m_seq_no.ToString());
		mdnp.AddParam("key2", 0.ToString());
		mdnp.AddParam("key3", ilb.m_transaction_id);
		mdnp.AddParam("key4", ilb.m_promotion_id.ToString());
		mdnp.AddParam("key5", ilb.m_project_id.ToString());
		mdnp.AddParam("purchase_token", ilb.m_purchase_token);
		mdnp.AddParam("item_id", ilb.m_product_id);
		mdnp.AddParam("user_id", ilb.user_id.ToString());
		mdnp.AddParam("package_name", ilb.m_package_name);
		mdnp.AddParam("is_sand_box", ilb.m_sand_box.ToString());
	}

	private static string EncryptUserInfo(string en_user_info)
	{
		return ExternalLib.EncryptString(en_user_info);
	}

	private static string DecryptUserInfo(string de_user_info)
	{
		return ExternalLib.DecryptString(de_user_info);
	}

	/// <summary>
	/// Rewrites the file with every record except the one whose key equals ilb.m_transaction_id. A
	/// missing file ends up holding an empty object, and content that is not an object is replaced
	/// by an empty one. An exception is logged, and if it happens before the save, nothing is
	/// written.
	/// </summary>
	private static void DeleteLocalData(IapPurchase.IapLocalBrief ilb)
	{
		try
		{
			string localDataPath = IapPurchase.GetLocalDataPath();
			JSONObject jsonobject = new JSONObject(JSONObject.Type.OBJECT);
			if (File.Exists(localDataPath))
			{
				string text = string.Empty;
				text = CFileUtil.LoadFile(localDataPath);
				text = IapPurchase.DecryptUserInfo(text);
				JSONObject jsonobject2 = new JSONObject(text);
				if (!JSONObject.IsObject(jsonobject2))
				{
					CFileUtil.DeleteFile(localDataPath);
					jsonobject2 = new JSONObject(JSONObject.Type.OBJECT);
				}
				else
				{
					for (int i = 0; i < jsonobject2.keys_count; i++)
					{
						string text2 = jsonobject2.keys[i];
						if (ilb.m_transaction_id != text2)
						{
							jsonobject.SetField(text2, jsonobject2[text2]);
						}
					}
				}
			}
			string data = IapPurchase.EncryptUserInfo(jsonobject.ToString());
			CFileUtil.SaveFile(localDataPath, data);
			// A second save is attempted if the file is still absent after the first.
			if (!File.Exists(localDataPath))
			{
				CFileUtil.SaveFile(localDataPath, data);
			}
		}
		catch (Exception ex)
		{
			if (ex != null && ex.StackTrace != null)
			{
				Debug.LogError(ex.StackTrace);
			}
			else
			{
				Debug.LogError("Unknow Exception!");
			}
		}
	}

	/// <summary>
	/// Sets the record keyed by ilb.m_transaction_id and keeps the others. When there is no file,
	/// or the text fails the object check, the old file is deleted and a fresh object holds only
	/// this record.
	/// </summary>
	public static void RecordLocalData(IapPurchase.IapLocalBrief ilb)
	{
		try
		{
			string localDataPath = IapPurchase.GetLocalDataPath();
			string text = string.Empty;
			if (File.Exists(localDataPath))
			{
				text = CFileUtil.LoadFile(localDataPath);
				text = IapPurchase.DecryptUserInfo(text);
			}
			JSONObject jsonobject = new JSONObject(text);
			if (!JSONObject.IsObject(jsonobject))
			{
				CFileUtil.DeleteFile(localDataPath);
				jsonobject = new JSONObject(JSONObject.Type.OBJECT);
			}
			JSONObject instance = IapPurchase.GetJsonFromIapLocal(ilb);
			jsonobject.SetField(ilb.m_transaction_id, instance);
			string data = IapPurchase.EncryptUserInfo(jsonobject.ToString());
			CFileUtil.SaveFile(localDataPath, data);
			if (!File.Exists(localDataPath))
			{
				CFileUtil.SaveFile(localDataPath, data);
			}
			LogManager.DebugLog("record iap record : " + localDataPath);
			LogManager.DebugLog("record iap json : " + jsonobject.ToString());
		}
		catch (Exception ex)
		{
			if (ex != null && ex.StackTrace != null)
			{
				Debug.LogError(ex.StackTrace);
			}
			else
			{
				Debug.LogError("Unknow Exception!");
			}
		}
	}

	/// <summary>
	/// Returns the record under the last key, re-encrypted, or an empty string when there is no
	/// file, no record, or an exception.
	/// </summary>
	public static string GetRecentLocalIap()
	{
		string result = string.Empty;
		try
		{
			string localDataPath = IapPurchase.GetLocalDataPath();
			if (File.Exists(localDataPath))
			{
				string data = string.Empty;
				data = CFileUtil.LoadFile(localDataPath);
				data = IapPurchase.DecryptUserInfo(data);
				JSONObject jsonobject = new JSONObject(data);
				if (JSONObject.IsObject(jsonobject) && jsonobject.keys_count > 0)
				{
					JSONObject jsonobject2 = jsonobject[jsonobject.keys[jsonobject.keys_count - 1]];
					result = IapPurchase.EncryptUserInfo(jsonobject2.ToString());
				}
			}
		}
		catch (Exception ex)
		{
			if (ex != null && ex.StackTrace != null)
			{
				Debug.LogError(ex.StackTrace);
			}
			else
			{
				Debug.LogError("Unknow Exception!");
			}
		}
		return result;
	}

	/// <summary>
	/// game_time holds the current game time rather than a field of ilb, and ParseIapLocal reads it
	/// back into m_time. The field names here must match the ones read there.
	/// </summary>
	private static JSONObject GetJsonFromIapLocal(IapPurchase.IapLocalBrief ilb)
	{
		JSONObject jsonobject = new JSONObject(JSONObject.Type.OBJECT);
		jsonobject.SetField("game_time", new JSONObject(TimerManager.GameTime()));
		jsonobject.SetField("user_id", new JSONObject(ilb.user_id));
		jsonobject.SetField("seq_no", new JSONObject(ilb.m_seq_no));
		jsonobject.SetField("gem_num", new JSONObject(ilb.m_gem_num));
		jsonobject.SetField("product_id", JSONObject.StringJson(ilb.m_product_id));
		jsonobject.SetField("transaction_id", JSONObject.StringJson(ilb.m_transaction_id));
		jsonobject.SetField("receipt", JSONObject.StringJson(ilb.m_receipt));
		jsonobject.SetField("promotion_id", new JSONObject(ilb.m_promotion_id));
		jsonobject.SetField("project_id", new JSONObject(ilb.m_project_id));
		jsonobject.SetField("error_code", new JSONObject(ilb.m_error_code));
		jsonobject.SetField("step", new JSONObject(ilb.m_step));
		jsonobject.SetField("retry", new JSONObject(ilb.m_is_retry));
		jsonobject.SetField("package_name", new JSONObject(ilb.m_package_name));
		jsonobject.SetField("purchase_token", new JSONObject(ilb.m_purchase_token));
		jsonobject.SetField("sand_box", new JSONObject(ilb.m_sand_box));
		jsonobject.SetField("is_subscript", new JSONObject(ilb.m_is_subscript));
		return jsonobject;
	}

	/// <summary>
	/// Fills ilb from a stored record and returns false for an invalid object or for an exception
	/// while reading. sand_box and is_subscript may be absent: is_subscript then falls back to
	/// false, while a missing sand_box leaves ilb.m_sand_box as passed in, which is 0 for a default
	/// struct.
	/// </summary>
	private static bool ParseIapLocal(JSONObject json, ref IapPurchase.IapLocalBrief ilb)
	{
		if (JSONObject.IsValid(json))
		{
			try
			{
				ilb.m_time = json["game_time"].l;
				ilb.user_id = (int)json["user_id"].l;
				ilb.m_seq_no = json["seq_no"].l;
				ilb.m_gem_num = (int)json["gem_num"].l;
				ilb.m_product_id = json["product_id"].str;
				ilb.m_transaction_id = json["transaction_id"].str;
				ilb.m_receipt = json["receipt"].str;
				ilb.m_promotion_id = json["promotion_id"].l;
				ilb.m_project_id = json["project_id"].l;
				ilb.m_error_code = (int)json["error_code"].l;
				ilb.m_step = (int)json["step"].l;
				ilb.m_is_retry = json["retry"].b;
				ilb.m_package_name = json["package_name"].str;
				ilb.m_purchase_token = json["purchase_token"].str;
				if (json.HasField("sand_box"))
				{
					ilb.m_sand_box = json["sand_box"].n1;
				}
				ilb.m_is_subscript = false;
				if (json.HasField("is_subscript"))
				{
					ilb.m_is_subscript = json["is_subscript"].b;
				}
				return true;
			}
			catch (Exception ex)
			{
				Debuger.LogError("Parse Error!");
				LogManager.DebugLog("Parse Iap Local Exception: " + ex.Message);
				return false;
			}
		}
		LogManager.DebugLog("Parse Iap Local Not Valid ");
		return false;
	}

	private static string GetLocalDataPath()
	{
		// The file name is appended with no separator, so the base path must already end in one.
		return Util.GetPersistentDataPath() + "iap_info.txt";
	}

	public static void trackPurchase(int currentBuyGemsNum)
	{
		Debug.LogError("[trackPurchase currentBuyGemsNum]" + currentBuyGemsNum);
		// Maps known gem pack sizes to tracking action codes; a count of 100 and any unlisted
		// count share the same code.
		switch (currentBuyGemsNum)
		{
		case 100:
			TelnoNex.TrackMATAction(19);
			break;
		case 500:
			TelnoNex.TrackMATAction(13);
			break;
		case 1100:
			TelnoNex.TrackMATAction(14);
			break;
		case 2500:
			TelnoNex.TrackMATAction(15);
			break;
		case 3750:
			TelnoNex.TrackMATAction(16);
			break;
		case 7500:
			TelnoNex.TrackMATAction(17);
			break;
		case 18000:
			TelnoNex.TrackMATAction(18);
			break;
		default:
			TelnoNex.TrackMATAction(19);
			break;
		}
	}

	public static bool m_is_delay_purchasing;

	private static int m_error_code;

	/// <summary>
	/// Saved as an int in stored records, so the "step" value in the file follows this enum's
	/// order.
	/// </summary>
	private static IapPurchase.IAP_PURCHASE_STEP m_purchase_step;

	private static GooglePurchase m_cur_transaction;

	public static bool m_init_over;

	public static bool m_last_purchase_over;

	private static bool m_is_regular_sending = false;

	/// <summary>
	/// Order matters: the numeric values are saved in local records, and DelayServerPuchase
	/// compares them against 2 (SEND_SERVER_BEGIN).
	/// </summary>
	public enum IAP_PURCHASE_STEP
	{
		SEND_APPLE_BEGIN,
		SEND_APPLE_END,
		SEND_SERVER_BEGIN,
		SEND_SERVER_END
	}

	/// <summary>
	/// Snapshot of one purchase, both as sent to the server and as saved in the local record file.
	/// </summary>
	public struct IapLocalBrief
	{
		public long m_time;

		public int user_id;

		public long m_seq_no;

		public int m_gem_num;

		public string m_product_id;

		public string m_transaction_id;

		public string m_receipt;

		public long m_promotion_id;

		public long m_project_id;

		public bool m_is_retry;

		public int m_error_code;

		public int m_step;

		public string m_amount;

		public int m_sand_box;

		public string m_purchase_token;

		public string m_package_name;

		public bool m_is_subscript;
	}
}
