/*
 * Keeps a public table from delegate Type to DelegateValue, plus 102 private static DelegateValue
 * slots and 102 private static fields typed with concrete delegates, listed in the same order. The
 * delegate types come from the base library, UnityEngine, UnityEngine.Events, DOTween, Pomelo and
 * the project's camera, UI, network, purchase and web-view classes. Each slot pairs with the
 * delegate field whose name adds _DELEGATE. Apart from dict, no field has an initializer, so every
 * slot and delegate field is null until code elsewhere in this partial class assigns it. Being
 * private, they are reachable only from the class's other parts. The static constructor calls
 * Register once, before the class is first used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public static partial class DelegateFactory
{
    /// <summary>
    /// Keyed by delegate Type, so each delegate type has at most one DelegateValue. Dictionary.Add
    /// throws ArgumentException on a repeated key, the indexer overwrites, and TryGetValue returns
    /// false for a type never entered. Its initializer runs before the static constructor body, so
    /// the table already exists, empty, when Register runs. Being public and static, one instance
    /// is shared by every caller.
    /// </summary>
    public static Dictionary<Type, DelegateValue> dict = new Dictionary<Type, DelegateValue>();

    /// <summary>
    /// First of the slots. For example, ACTION_INT pairs with ACTION_INT_DELEGATE of type
    /// Action&lt;int&gt;, and SCREEN_CAM_VOID_DELEGATE pairs with
    /// SCREEN_CAM_VOID_DELEGATE_DELEGATE.
    /// </summary>
    private static DelegateValue ACTION_VOID;
    /// <summary>
    /// UnityAction, TweenCallback, EventDelegate.Callback and Callback may all share the
    /// parameterless void shape of Action, but each is a distinct Type. A lookup keyed by Type,
    /// such as dict, therefore needs a separate entry for each.
    /// </summary>
    private static DelegateValue ACTION_CALLBACK;
    private static DelegateValue PREDICATE_INT;
    private static DelegateValue ACTION_INT;
    private static DelegateValue ACTION_STRING_TRANSFORM_INT;
    /// <summary>
    /// Comparison&lt;int&gt; and the Comparison&lt;Transform&gt; slot at the end of this list are
    /// separate Types, even though they share the generic definition.
    /// </summary>
    private static DelegateValue COMPARISON_INT;
    private static DelegateValue TWEEN_CALLBACK;
    private static DelegateValue ACTION_TRANSFORM;
    private static DelegateValue EVENT_POINT_CALLBACK;
    private static DelegateValue ACTION_FLOAT;
    private static DelegateValue ACTION_STRING_STRING;
    private static DelegateValue ACTION_BOOL_STRING;
    private static DelegateValue ACTION_UNIWEBVIEW;
    private static DelegateValue ACTION_STRING_HASHTABLE;
    private static DelegateValue ACTION_STRING;
    private static DelegateValue ACTION_GAMEOBJECT;
    private static DelegateValue ACTION_TRANSFORM_OBJECT_BOOL;
    private static DelegateValue ACTION_TRANSFORM_OBJECT_INT;
    private static DelegateValue ACTION_BOOL;
    private static DelegateValue CALLBACK_TEXTURE;
    private static DelegateValue ACTION_OBJECT;
    private static DelegateValue ACTION_OBJECT_TRANSFORM;
    private static DelegateValue CALLBACK;
    private static DelegateValue ACTION_STRING_TRANSFORM_FLOAT;
    private static DelegateValue ACTION_STRING_TRANSFORM_BOOL;
    private static DelegateValue ACTION_STRING_STRING_STRING;
    private static DelegateValue ACTION_TRANSFORM_INT;
    /// <summary>
    /// The SCREEN_CAM group mirrors the UI_CAM group below. Delegates nested in SceneCamera and in
    /// UICamera are different types even when their names match, so each camera class gets its own
    /// slots.
    /// </summary>
    private static DelegateValue SCREEN_CAM_ON_SCREEN_RESIZE;
    private static DelegateValue SCREEN_CAM_VOID_DELEGATE;
    private static DelegateValue SCREEN_CAM_BOOL_DELEGATE;
    private static DelegateValue SCREEN_CAM_FLOAT_DELEGATE;
    private static DelegateValue SCREEN_CAM_VECTOR_DELEGATE;
    private static DelegateValue SCREEN_CAM_OBJECT_DELEGATE;
    private static DelegateValue SCREEN_CAM_KEY_CODE_DELEGATE;
    private static DelegateValue SCREEN_CAM_MOVE_DELEGATE;
    private static DelegateValue UI_CAM_GET_KEY_STATE_FUNC;
    private static DelegateValue UI_CAM_GET_AXIS_FUNC;
    private static DelegateValue UI_CAM_ON_SCREEN_RESIZE;
    private static DelegateValue UI_CAM_ON_CUSTOM_INPUT;
    private static DelegateValue UI_CAM_VOID_DELEGATE;
    private static DelegateValue UI_CAM_BOOL_DELEGATE;
    private static DelegateValue UI_CAM_FLOAT_DELEGATE;
    private static DelegateValue UI_CAM_VECTOR_DELEGATE;
    private static DelegateValue UI_CAM_OBJECT_DELEGATE;
    private static DelegateValue UI_CAM_KEY_CODE_DELEGATE;
    private static DelegateValue UI_CAM_MOVE_DELEGATE;
    private static DelegateValue UI_CAM_GET_TOUCH_COUNT_CALLBACK;
    private static DelegateValue UI_CAM_GET_TOUCH_CALLBACK;
    private static DelegateValue BIN_DATABASE_GET_GAMETIME_DELEGATE;
    private static DelegateValue CALLBACK_STRING_LONG_DELEGATE;
    private static DelegateValue CALLBACK_NETREQ_DELEGATE;
    private static DelegateValue CALLBACK_INT_DELEGATE;
    private static DelegateValue CALLBACK_INT_PACKET_DELEGATE;
    private static DelegateValue SPRINGPOSITION_ONFINISHED_DELEGATE;
    private static DelegateValue IAPUTIL_IAPPURCHASE_CALLBACK;
    private static DelegateValue IAPUTIL_IAPSTRING_CALLBACK;
    private static DelegateValue IAPUTIL_IAPRECEIVEDEVENT_CALLBACK;
    private static DelegateValue UNIWEBVIEW_LOAD_COMPLETE_DELEGATE;
    private static DelegateValue UNIWEBVIEW_LOAD_BEGIN_DELEGATE;
    private static DelegateValue UNIWEBVIEW_RECEIVEDMESSAGE_DELEGATE;
    private static DelegateValue UNIWEBVIEW_EVAL_JAVASCRIPT_FINISHED_DELEGATE;
    private static DelegateValue UNIWEBVIEW_WEBVIEW_SHOULD_CLOSE_DELEGATE;
    private static DelegateValue UNIWEBVIEW_RECEIVED_KEY_CODE_DELEGATE;
    private static DelegateValue UNIWEBVIEW_INSETS_FOR_SCREEN_OREITATION_DELEGATE;
    private static DelegateValue UIWIDGET_ONDIMENSIONSCHANGED_DELEGATE;
    private static DelegateValue UIWIDGET_ONPOSTFILLCALLBACK_DELEGATE;
    private static DelegateValue UIDRAWCALL_ONRENDERCALLBACK_DELEGATE;
    private static DelegateValue UIWIDGET_HITCHECK_DELEGATE;
    /// <summary>
    /// Getter and setter slots for 13 value types: float, int, uint, long, ulong, string, Vector2,
    /// Vector3, Vector4, Quaternion, Color, Rect and RectOffset. DOTween's generic To overloads
    /// take a DOGetter&lt;T&gt; and a DOSetter&lt;T&gt; of the same T, so the two halves of each
    /// pair travel together.
    /// </summary>
    private static DelegateValue DOGETTER_FLOAT_DELEGATE;
    private static DelegateValue DOSETTER_FLOAT_DELEGATE;
    private static DelegateValue DOGETTER_INT32_DELEGATE;
    private static DelegateValue DOSETTER_INT32_DELEGATE;
    private static DelegateValue DOGETTER_UINT32_DELEGATE;
    private static DelegateValue DOSETTER_UINT32_DELEGATE;
    private static DelegateValue DOGETTER_INT64_DELEGATE;
    private static DelegateValue DOSETTER_INT64_DELEGATE;
    private static DelegateValue DOGETTER_UINT64_DELEGATE;
    private static DelegateValue DOSETTER_UINT64_DELEGATE;
    private static DelegateValue DOGETTER_STRING_DELEGATE;
    private static DelegateValue DOSETTER_STRING_DELEGATE;
    private static DelegateValue DOGETTER_VECTOR2_DELEGATE;
    private static DelegateValue DOSETTER_VECTOR2_DELEGATE;
    private static DelegateValue DOGETTER_VECTOR3_DELEGATE;
    private static DelegateValue DOSETTER_VECTOR3_DELEGATE;
    private static DelegateValue DOGETTER_VECTOR4_DELEGATE;
    private static DelegateValue DOSETTER_VECTOR4_DELEGATE;
    private static DelegateValue DOGETTER_QUATERNION_DELEGATE;
    private static DelegateValue DOSETTER_QUATERNION_DELEGATE;
    private static DelegateValue DOGETTER_COLOR_DELEGATE;
    private static DelegateValue DOSETTER_COLOR_DELEGATE;
    private static DelegateValue DOGETTER_RECT_DELEGATE;
    private static DelegateValue DOSETTER_RECT_DELEGATE;
    private static DelegateValue DOGETTER_RECTOFFSET_DELEGATE;
    private static DelegateValue DOSETTER_RECTOFFSET_DELEGATE;
    /// <summary>
    /// Unity engine callbacks for cameras, the Application class and procedural AudioClip data
    /// follow.
    /// </summary>
    private static DelegateValue CAMERA_CAMERACALLBACK;
    private static DelegateValue APPLICATION_LOWMEMORYCALLBACK;
    private static DelegateValue APPLICATION_ADVERTISINGIDENTIFIERCALLBACK;
    private static DelegateValue APPLICATION_LOGCALLBACK;
    private static DelegateValue AUDIOCLIP_PCMREADERCALLBACK;
    private static DelegateValue AUDIOCLIP_PCMSETPOSITIONCALLBACK;
    private static DelegateValue UIGRID_ONREPOSITION;
    /// <summary>
    /// Last slot; its delegate counterpart is the final field before the static constructor.
    /// </summary>
    private static DelegateValue COMPARISON_TRANSFORM;


    // Delegates
    private static Action ACTION_VOID_DELEGATE;

    /// <summary>
    /// UnityAction from UnityEngine.Events, distinct from the plain Action declared just above it.
    /// </summary>
    private static UnityAction ACTION_CALLBACK_DELEGATE;

    /// <summary>
    /// Predicate&lt;int&gt; returns bool, so this is the only early entry whose delegate yields a
    /// value.
    /// </summary>
    private static Predicate<int> PREDICATE_INT_DELEGATE;

    private static Action<int> ACTION_INT_DELEGATE;

    private static Action<string, Transform, int> ACTION_STRING_TRANSFORM_INT_DELEGATE;

    /// <summary>
    /// By the standard Comparison contract, it returns a negative, zero or positive int, as
    /// List&lt;int&gt;.Sort expects.
    /// </summary>
    private static Comparison<int> COMPARISON_INT_DELEGATE;

    /// <summary>
    /// DOTween's parameterless callback type, used for tween events.
    /// </summary>
    private static TweenCallback TWEEN_CALLBACK_DELEGATE;

    private static Action<Transform> ACTION_TRANSFORM_DELEGATE;

    private static EventDelegate.Callback EVENT_POINT_CALLBACK_DELEGATE;

    private static Action<float> ACTION_FLOAT_DELEGATE;

    private static Action<string, string> ACTION_STRING_STRING_DELEGATE;

    private static Action<bool, string> ACTION_BOOL_STRING_DELEGATE;

    private static Action<UniWebView> ACTION_UNIWEBVIEW_DELEGATE;

    private static Action<string, Hashtable> ACTION_STRING_HASHTABLE_DELEGATE;

    private static Action<string> ACTION_STRING_DELEGATE;

    private static Action<GameObject> ACTION_GAMEOBJECT_DELEGATE;

    /// <summary>
    /// Two three-argument Actions that differ only in their last parameter, bool versus int. As
    /// separate closed generic types, they need separate fields.
    /// </summary>
    private static Action<Transform, object, bool> ACTION_TRANSFORM_OBJECT_BOOL_DELEGATE;

    private static Action<Transform, object, int> ACTION_TRANSFORM_OBJECT_INT_DELEGATE;

    private static Action<bool> ACTION_BOOL_DELEGATE;

    private static Callback<Texture> CALLBACK_TEXTURE_DELEGATE;

    private static Action<object> ACTION_OBJECT_DELEGATE;

    private static Action<object, Transform> ACTION_OBJECT_TRANSFORM_DELEGATE;

    private static Callback CALLBACK_DELEGATE;

    private static Action<string, Transform, float> ACTION_STRING_TRANSFORM_FLOAT_DELEGATE;

    private static Action<string, Transform, bool> ACTION_STRING_TRANSFORM_BOOL_DELEGATE;

    private static Action<string, string, string> ACTION_STRING_STRING_STRING_DELEGATE;

    private static Action<Transform, int> ACTION_TRANSFORM_INT_DELEGATE;

    /// <summary>
    /// Typed fields for SceneCamera's nested delegates, in the same order as the SCREEN_CAM slots.
    /// </summary>
    private static SceneCamera.OnScreenResize SCREEN_CAM_ON_SCREEN_RESIZE_DELEGATE;

    private static SceneCamera.VoidDelegate SCREEN_CAM_VOID_DELEGATE_DELEGATE;

    private static SceneCamera.BoolDelegate SCREEN_CAM_BOOL_DELEGATE_DELEGATE;

    private static SceneCamera.FloatDelegate SCREEN_CAM_FLOAT_DELEGATE_DELEGATE;

    private static SceneCamera.VectorDelegate SCREEN_CAM_VECTOR_DELEGATE_DELEGATE;

    private static SceneCamera.ObjectDelegate SCREEN_CAM_OBJECT_DELEGATE_DELEGATE;

    private static SceneCamera.KeyCodeDelegate SCREEN_CAM_KEY_CODE_DELEGATE_DELEGATE;

    private static SceneCamera.MoveDelegate SCREEN_CAM_MOVE_DELEGATE_DELEGATE;

    /// <summary>
    /// Typed fields for UICamera's nested delegates, in the same order as the UI_CAM slots.
    /// </summary>
    private static UICamera.GetKeyStateFunc UI_CAM_GET_KEY_STATE_FUNC_DELEGATE;

    private static UICamera.GetAxisFunc UI_CAM_GET_AXIS_FUNC_DELEGATE;

    private static UICamera.OnScreenResize UI_CAM_ON_SCREEN_RESIZE_DELEGATE;

    private static UICamera.OnCustomInput UI_CAM_ON_CUSTOM_INPUT_DELEGATE;

    private static UICamera.VoidDelegate UI_CAM_VOID_DELEGATE_DELEGATE;

    private static UICamera.BoolDelegate UI_CAM_BOOL_DELEGATE_DELEGATE;

    private static UICamera.FloatDelegate UI_CAM_FLOAT_DELEGATE_DELEGATE;

    private static UICamera.VectorDelegate UI_CAM_VECTOR_DELEGATE_DELEGATE;

    private static UICamera.ObjectDelegate UI_CAM_OBJECT_DELEGATE_DELEGATE;

    private static UICamera.KeyCodeDelegate UI_CAM_KEY_CODE_DELEGATE_DELEGATE;

    private static UICamera.MoveDelegate UI_CAM_MOVE_DELEGATE_DELEGATE;

    private static UICamera.GetTouchCountCallback UI_CAM_GET_TOUCH_COUNT_CALLBACK_DELEGATE;

    private static UICamera.GetTouchCallback UI_CAM_GET_TOUCH_CALLBACK_DELEGATE;

    private static BinDatabase.SetGameTimeDelegate BIN_DATABASE_GET_GAMETIME_DELEGATE_DELEGATE;

    private static Callback<string, long> CALLBACK_STRING_LONG_DELEGATE_DELEGATE;

    private static Callback<NetReq> CALLBACK_NETREQ_DELEGATE_DELEGATE;

    private static Callback<int> CALLBACK_INT_DELEGATE_DELEGATE;

    /// <summary>
    /// Package is written out with its full namespace, Pomelo.DotNetClient, since that namespace is
    /// not imported by a using directive here.
    /// </summary>
    private static Callback<int, Pomelo.DotNetClient.Package> CALLBACK_INT_PACKET_DELEGATE_DELEGATE;

    private static SpringPosition.OnFinished SPRINGPOSITION_ONFINISHED_DELEGATE_DELEGATE;

    private static IapUtil.IapPurchaseCallBack IAPUTIL_IAPPURCHASE_CALLBACK_DELEGATE;

    private static IapUtil.IapStringCallBack IAPUTIL_IAPSTRING_CALLBACK_DELEGATE;

    private static IapUtil.IapReceivedEventCallBack IAPUTIL_IAPRECEIVEDEVENT_CALLBACK_DELEGATE;

    /// <summary>
    /// UniWebView's nested event delegates, paired in order with the UNIWEBVIEW slots.
    /// </summary>
    private static UniWebView.LoadCompleteDelegate UNIWEBVIEW_LOAD_COMPLETE_DELEGATE_DELEGATE;

    private static UniWebView.LoadBeginDelegate UNIWEBVIEW_LOAD_BEGIN_DELEGATE_DELEGATE;

    private static UniWebView.ReceivedMessageDelegate UNIWEBVIEW_RECEIVEDMESSAGE_DELEGATE_DELEGATE;

    private static UniWebView.EvalJavaScriptFinishedDelegate UNIWEBVIEW_EVAL_JAVASCRIPT_FINISHED_DELEGATE_DELEGATE;

    private static UniWebView.WebViewShouldCloseDelegate UNIWEBVIEW_WEBVIEW_SHOULD_CLOSE_DELEGATE_DELEGATE;

    private static UniWebView.ReceivedKeyCodeDelegate UNIWEBVIEW_RECEIVED_KEY_CODE_DELEGATE_DELEGATE;

    private static UniWebView.InsetsForScreenOreitationDelegate UNIWEBVIEW_INSETS_FOR_SCREEN_OREITATION_DELEGATE_DELEGATE;

    /// <summary>
    /// UIWidget and UIDrawCall nested delegates, paired with the four slots that share their
    /// prefixes.
    /// </summary>
    private static UIWidget.OnDimensionsChanged UIWIDGET_ONDIMENSIONSCHANGED_DELEGATE_DELEGATE;

    private static UIWidget.OnPostFillCallback UIWIDGET_ONPOSTFILLCALLBACK_DELEGATE_DELEGATE;

    private static UIDrawCall.OnRenderCallback UIDRAWCALL_ONRENDERCALLBACK_DELEGATE_DELEGATE;

    private static UIWidget.HitCheck UIWIDGET_HITCHECK_DELEGATE_DELEGATE;

    /// <summary>
    /// A DOGetter&lt;T&gt; takes no arguments and returns T, and a DOSetter&lt;T&gt; takes a T and
    /// returns nothing. Each getter below sits directly above the setter of the same T.
    /// </summary>
    private static DG.Tweening.Core.DOGetter<float> DOGETTER_FLOAT_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<float> DOSETTER_FLOAT_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<int> DOGETTER_INT32_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<int> DOSETTER_INT32_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<uint> DOGETTER_UINT32_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<uint> DOSETTER_UINT32_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<long> DOGETTER_INT64_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<long> DOSETTER_INT64_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<ulong> DOGETTER_UINT64_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<ulong> DOSETTER_UINT64_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<string> DOGETTER_STRING_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<string> DOSETTER_STRING_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<Vector2> DOGETTER_VECTOR2_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<Vector2> DOSETTER_VECTOR2_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<Vector3> DOGETTER_VECTOR3_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<Vector3> DOSETTER_VECTOR3_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<Vector4> DOGETTER_VECTOR4_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<Vector4> DOSETTER_VECTOR4_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<Quaternion> DOGETTER_QUATERNION_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<Quaternion> DOSETTER_QUATERNION_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<Color> DOGETTER_COLOR_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<Color> DOSETTER_COLOR_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOGetter<Rect> DOGETTER_RECT_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<Rect> DOSETTER_RECT_DELEGATE_DELEGATE;

    /// <summary>
    /// RectOffset closes the DOTween group. Unlike Vector2 through Rect, it is a class rather than
    /// a struct.
    /// </summary>
    private static DG.Tweening.Core.DOGetter<RectOffset> DOGETTER_RECTOFFSET_DELEGATE_DELEGATE;

    private static DG.Tweening.Core.DOSetter<RectOffset> DOSETTER_RECTOFFSET_DELEGATE_DELEGATE;

    /// <summary>
    /// Camera.CameraCallback receives the Camera being processed.
    /// </summary>
    private static Camera.CameraCallback CAMERA_CAMERACALLBACK_DELEGATE;

    /// <summary>
    /// Application.LowMemoryCallback takes no arguments, while LogCallback receives the message
    /// text, the stack trace and a LogType.
    /// </summary>
    private static Application.LowMemoryCallback APPLICATION_LOWMEMORYCALLBACK_DELEGATE;

    private static Application.AdvertisingIdentifierCallback APPLICATION_ADVERTISINGIDENTIFIERCALLBACK_DELEGATE;

    private static Application.LogCallback APPLICATION_LOGCALLBACK_DELEGATE;

    /// <summary>
    /// AudioClip.PCMReaderCallback receives a float array to fill with samples, and
    /// PCMSetPositionCallback receives the new int sample position.
    /// </summary>
    private static AudioClip.PCMReaderCallback AUDIOCLIP_PCMREADERCALLBACK_DELEGATE;

    private static AudioClip.PCMSetPositionCallback AUDIOCLIP_PCMSETPOSITIONCALLBACK_DELEGATE;

    /// <summary>
    /// UIGrid's nested reposition delegate, paired with the UIGRID_ONREPOSITION slot.
    /// </summary>
    private static UIGrid.OnReposition UIGRID_ONREPOSITION_DELEGATE;

    /// <summary>
    /// Last typed field, paired with the COMPARISON_TRANSFORM slot.
    /// </summary>
    private static Comparison<Transform> COMPARISON_TRANSFORM_DELEGATE;

    /// <summary>
    /// An explicit static constructor runs exactly once, just before the first access to any static
    /// member, including a read of dict from outside. If it throws, every later use of
    /// DelegateFactory raises TypeInitializationException.
    /// </summary>
    static DelegateFactory()
    {
        // Register is called after all field initializers have run, so dict is ready but every
        // slot and delegate field is still null at this point.
        Register();
    }
}
