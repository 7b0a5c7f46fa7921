/*
 * Drives the status widget shown over one battle unit: level, name, HP and speed sliders, a row of
 * buff icons, a three-colour arrow, a nature badge and a highlight frame. Awake resolves every
 * child under "container" and records starting local positions for ResetBloodBarPosition to
 * restore. Buff icons come from a static pool shared by all instances. Removed icons are parked,
 * inactive, under a recycler node, and AddBuff takes from the pool before loading a new prefab.
 * Widget depths are kept relative to base_depth, which both AddBuff and SetDepth rely on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class SummonerBattleStatus : MonoBehaviour {

    /// <summary>
    /// Pool flag read and written by BattleUICtl when it hands out and returns status widgets.
    /// </summary>
    public bool is_free;

    /// <summary>
    /// Resource path given to ResMgr.LoadObject when the icon pool is empty.
    /// </summary>
    static string BUFF_PREFAB_PATH = "prefab/UI/buff_NGUI";

	#region 成员变量
	UILabel m_levelLabel;
	UILabel m_nameLabbel;
	UILabel m_buffLabel;
	UISlider m_hpProgressBar;
	UISlider m_speedProgressBar;
    Transform m_buff_root;
    Transform m_status_bar;
    Transform m_arrow_root;
	Transform m_buffGrid;
	/// <summary>
	/// Live buff icons of this widget in the order they were added. RemoveBuff and ClearAllBuff
	/// work from this list, not from the grid's children.
	/// </summary>
	List<GameObject> m_buffList;
	GameObject m_green_arrow;
	GameObject m_yellow_arrow;
	GameObject m_red_arrow;

    /// <summary>
    /// Captured once in Awake; ResetBloodBarPosition writes these three back.
    /// </summary>
    Vector3 m_buff_root_init_local_pos;
    Vector3 m_status_bar_init_local_pos;
    Vector3 m_arrow_root_init_local_pos;

    /// <summary>
    /// Static, so the pool is shared by every status widget and outlives any one of them. Entries
    /// are inactive and parented to the recycler.
    /// </summary>
    static List<GameObject> m_unused_buff_list = new List<GameObject>();

    /// <summary>
    /// Write-only; the int is shown as its decimal text.
    /// </summary>
    public int level
    {
        set
        {
            m_levelLabel.text = value.ToString();
        }
    }

	/// <summary>
	/// This hides the inherited Object.name, so assigning name through a SummonerBattleStatus
	/// reference sets the label text, not the GameObject's name.
	/// </summary>
	public string name
	{
		set
		{
			m_nameLabbel.text = value;
		}
	}

	public string buff
	{
		set
		{
			m_buffLabel.text = value;
		}
	}

	public float hpPercent
	{
		get
		{
			return m_hpProgressBar.value;
		}
		set
		{
			m_hpProgressBar.value = value;
		}
	}

    public float speedProgressPercent
    {
        set
        {
            m_speedProgressBar.value = value;
        }
    }
	#endregion

    #region NGUI part
    UISprite nature_sprite;
    GameObject selected_bright_side;
    /// <summary>
    /// Offset currently added to every child widget's depth. It starts at 0, so prefab depths stand
    /// as they are until SetDepth is called.
    /// </summary>
    int base_depth = 0;

    #region UINode
    /// <summary>
    /// Every path below must match the prefab's hierarchy, or Find returns null and the chained
    /// call throws.
    /// </summary>
    void Awake()
    {
        Transform container = transform.Find("container");

        m_hpProgressBar = container.Find("status_bar").Find("hp_progress_bar").GetComponent<UISlider>();
        m_speedProgressBar = container.Find("status_bar").Find("speed_progress_bar").GetComponent<UISlider>();
        m_buffGrid = container.Find("buff_root").Find("Grid");
        m_levelLabel = container.Find("status_bar").Find("nature").Find("lv_lbl").GetComponent<UILabel>();

		m_green_arrow = container.Find ("arrow_root/green_arrow").gameObject;
		m_yellow_arrow = container.Find ("arrow_root/yellow_arrow").gameObject;
		m_red_arrow = container.Find ("arrow_root/red_arrow").gameObject;
		// Starting with all arrows inactive matters because SetArrowVisible restarts the tweens
		// only when an arrow goes from inactive to active.
		HideArrow ();

        nature_sprite = container.Find("status_bar").Find("nature").GetComponent<UISprite>();
        selected_bright_side = container.Find("status_bar").Find("selected_bright_side").gameObject;
        SetBrightSideVisible(false);

        m_buffList = new List<GameObject>();

        m_buff_root = container.Find("buff_root");
        m_status_bar = container.Find("status_bar");
        m_arrow_root = container.Find("arrow_root");
        m_buff_root_init_local_pos = m_buff_root.localPosition;
        m_status_bar_init_local_pos = m_status_bar.localPosition;
        m_arrow_root_init_local_pos = m_arrow_root.localPosition;
    }
    #endregion
    #endregion

	// Use this for initialization
	void Start () 
	{
		
	}

    /// <summary>
    /// Parks an icon: it is re-parented under layer_0/buff_recycler beneath the UI root,
    /// deactivated, and pushed onto the shared pool.
    /// </summary>
    private static void UnuseBuff( GameObject buff )
    {
        Transform recycler = JALVERIO.GetTrans(BattleSceneUtil.UIRoot, "layer_0/buff_recycler");
        buff.transform.parent = recycler;
        buff.SetActive(false);
        m_unused_buff_list.Add(buff);
    }

    /// <summary>
    /// Pops the most recently parked icon (last in, first out) and reactivates it. Returns null
    /// when the pool is empty.
    /// </summary>
    private static GameObject ReuseBuff()
    {
        if ( m_unused_buff_list.Count > 0 )
        {
            GameObject buff = m_unused_buff_list[m_unused_buff_list.Count - 1];
            m_unused_buff_list.RemoveAt(m_unused_buff_list.Count - 1);
            buff.SetActive(true);
            return buff;
        }
        return null;
    }

    /// <summary>
    /// Destroys every pooled icon and empties the pool. Icons still shown in a grid are not in the
    /// pool and are not touched.
    /// </summary>
    public static void ClearUnusedBuff()
    {
        for ( int i = 0 , count = m_unused_buff_list.Count; i < count; ++i )
        {
            Destroy(m_unused_buff_list[i]);
        }
        m_unused_buff_list.Clear();
    }

	#region buff相关

	public void AddBuff(BSMBuffBase buffInfo)
	{
        // The pool is tried first; only when it returns null is the prefab loaded and instantiated
        // in the load callback.
        GameObject buffWidget = ReuseBuff();
        if ( buffWidget == null )
        {
            ResMgr.LoadObject( BUFF_PREFAB_PATH, (obj) =>
            {
                buffWidget = Instantiate((GameObject)obj);
            });
        }
		
		// AddChild puts the icon under the grid, and the object it returns is the one used from
		// here on.
		GameObject newBuffWidget = BattleSceneUtil.AddChild (m_buffGrid.gameObject, buffWidget);
		// AddBuff writes this name, UpdateBuff looks for it in the grid, and RemoveBuff parses it
		// back. For example, buff_id 12 gives "Buff[12]".
		newBuffWidget.transform.name = "Buff[" + buffInfo.buff_id + "]";

        UIWidget[] widgets = newBuffWidget.GetComponentsInChildren<UIWidget>(true);
        foreach (var item in widgets)
        {
            // Moves each child widget into this status widget's depth band by adding the current
            // base_depth, so a later SetDepth shifts it along with the rest.
            item.depth += base_depth;
        }

		Transform iconSprite = Util.GetTrans (newBuffWidget, "have_icon_buff");
        JALVERIO.SetSprite(BattleSceneUtil.GetIconName(EnumIconType.CardBattleBuff, buffInfo.effect_id), iconSprite);

		UILabel roundLabel = newBuffWidget.transform.Find ("remain_round").GetComponent<UILabel> ();
        // Invoke calls RepositionGrid by name after 1/15 s (about 0.067 s), so the grid is laid
        // out again shortly afterwards rather than within this call.
        Invoke("RepositionGrid", 1.0f / 15);
        roundLabel.text = buffInfo.round_duration.ToString();

		m_buffList.Add (newBuffWidget);
	}

    private void RepositionGrid()
    {
        // Setting repositionNow makes UIGrid lay its children out again.
        m_buffGrid.GetComponent<UIGrid>().repositionNow = true;
    }

	/// <summary>
	/// Recovers each listed icon's id from its name through Util.GetParamList, taking the first
	/// element. Icons whose id equals buff_id go back to the pool and are removed from the list.
	/// </summary>
	public void RemoveBuff(BSMBuffBase buffInfo)
	{
		for (int i = 0; i < m_buffList.Count; i++) 
		{
			GameObject buff = m_buffList[i];
			// int.Parse throws if that first parameter is not a number, so the list should only
			// hold icons named by AddBuff.
			int id = int.Parse( Util.GetParamList( buff.name )[0] );
			if (id == buffInfo.buff_id) 
			{
                UnuseBuff(buff);
				m_buffList.RemoveAt (i);
			}
		}
        Invoke("RepositionGrid", 1.0f / 15);
    }

	/// <summary>
	/// Parks every listed icon and empties the list. Unlike RemoveBuff, it does not schedule
	/// RepositionGrid.
	/// </summary>
	public void ClearAllBuff()
	{
        foreach (var buff in m_buffList)
        {
            UnuseBuff(buff);
        }
		m_buffList.Clear ();
	}

	/// <summary>
	/// Looks the icon up by name among the grid's children rather than in m_buffList. If no child
	/// has that name, nothing changes.
	/// </summary>
	public void UpdateBuff(BSMBuffBase buffInfo)
	{
		Transform buff = m_buffGrid.Find ("Buff[" + buffInfo.buff_id + "]");
		if (buff != null) 
		{
			UILabel roundLabel = buff.Find ("remain_round").GetComponent<UILabel> ();
			roundLabel.text = buffInfo.round_duration.ToString ();
		}
	}
	#endregion

	#region 箭头	

	/// <summary>
	/// Leaves exactly one arrow visible for Green, Yellow or Red. Any other value leaves the arrows
	/// as they were.
	/// </summary>
	public void ShowArrow( RestrainArrowColor color )
	{
		switch( color )
		{
		case RestrainArrowColor.Green:
			SetArrowVisible( RestrainArrowColor.Green , true );
			SetArrowVisible( RestrainArrowColor.Red , false );
			SetArrowVisible( RestrainArrowColor.Yellow , false );
			break;
		case RestrainArrowColor.Yellow:
			SetArrowVisible( RestrainArrowColor.Green , false );
			SetArrowVisible( RestrainArrowColor.Red , false );
			SetArrowVisible( RestrainArrowColor.Yellow , true );
			break;
		case RestrainArrowColor.Red:
			SetArrowVisible( RestrainArrowColor.Green , false );
			SetArrowVisible( RestrainArrowColor.Red , true );
			SetArrowVisible( RestrainArrowColor.Yellow , false );
			break;
		default:
			break;
		}
	}

	public void HideArrow()
	{
		SetArrowVisible( RestrainArrowColor.Green , false );
		SetArrowVisible( RestrainArrowColor.Red , false );
		SetArrowVisible( RestrainArrowColor.Yellow , false );
	}

	#endregion

    #region ngui part

    /// <summary>
    /// Picks the badge sprite and the level label's outline colour by nature. For example, Fire
    /// gives the red sprite and outline (72, 12, 11, 255). None and Water share one outline colour,
    /// and any other value leaves both unchanged.
    /// </summary>
    public void SetNature( BSMCardProperty p )
    {
        switch ( p )
        {
            case BSMCardProperty.None:
                nature_sprite.spriteName = "bg_dob_rpg_level_gray";
                m_levelLabel.effectColor = new Color32( 6 , 31 , 44 , 255 );
                break;
            case BSMCardProperty.Fire:
                nature_sprite.spriteName = "bg_dob_rpg_level_red";
                m_levelLabel.effectColor = new Color32( 72 , 12 , 11 , 255 );
                break;
            case BSMCardProperty.Water:
                nature_sprite.spriteName = "bg_dob_rpg_level_bule";
                m_levelLabel.effectColor = new Color32( 6 , 31 , 44 , 255 );
                break;
            case BSMCardProperty.Wind:
                nature_sprite.spriteName = "bg_dob_rpg_level_yellow";
                m_levelLabel.effectColor = new Color32( 59 , 42 , 2 , 255 );
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// 攻击该目标时高亮
    /// </summary>
    public void Bright()
    {
        SetBrightSideVisible(true);
    }

    /// <summary>
    /// 取消高亮
    /// </summary>
    public void UnBright()
    {
        SetBrightSideVisible(false);
    }

    public void SetColor( Color c )
    {
        // The true argument includes inactive children, so hidden parts are tinted too.
        UISprite[] sprites = GetComponentsInChildren<UISprite>(true);
        foreach (var item in sprites)
        {
            item.color = c;
        }
    }

    /// <summary>
    /// Rebases every child widget's depth from the old base to the new one. Example: a widget at
    /// depth 5 with base 0 becomes 105 after SetDepth(100), then 5 - 0 + 100... after SetDepth(200)
    /// it becomes 105 - 100 + 200 = 205.
    /// </summary>
    public void SetDepth( int base_depth )
    {
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
        foreach (var item in widgets)
        {
            item.depth = item.depth - this.base_depth + base_depth;
        }
        // Stores the new base, which the next SetDepth subtracts and AddBuff adds.
        this.base_depth = base_depth;
    }

    #region private function

    /// <summary>
    /// Replaces only the y of the local position and keeps x and z.
    /// </summary>
    private void LocalPositionY( Transform t , float y )
    {
        Vector3 p = t.localPosition;
        p.y = y;
        t.localPosition = p;
    }

	//gets the arrow gameobject by it's color
	private GameObject GetArrowGameObject( RestrainArrowColor arrow_type )
	{
		// Maps a colour to its arrow object; any other value yields null.
		switch( arrow_type )
		{
		case RestrainArrowColor.Green:
			return m_green_arrow;
		case RestrainArrowColor.Red:
			return m_red_arrow;
		case RestrainArrowColor.Yellow:
			return m_yellow_arrow;
		default :
			return null;	//should not go here
		}
	}

	/// <summary>
	/// Green gives 0.5, Yellow 0.6, Red 0.7, and any other value 0.
	/// </summary>
	private float GetArrowTweenDuration( RestrainArrowColor arrow_type )
	{
		switch( arrow_type )
		{
		case RestrainArrowColor.Green:
			return 0.5f;
		case RestrainArrowColor.Yellow:
			return 0.6f;
		case RestrainArrowColor.Red:
			return 0.7f;
		default :
			return 0.0f;	//should not go here
		}
	}

	/// <summary>
	/// Showing an arrow that is already active does nothing, so its tweens are not restarted.
	/// Showing an inactive arrow activates it and replays every child UITweener from factor 0.
	/// Hiding simply deactivates the arrow.
	/// </summary>
	private void SetArrowVisible( RestrainArrowColor arrow_type , bool visible )
	{
		GameObject arrow = GetArrowGameObject( arrow_type );
		if (visible) 
		{
			if(!arrow.activeInHierarchy)
			{
				arrow.SetActive( visible );
				// Called without true, GetComponentsInChildren finds only active components, which
				// is why this runs after SetActive.
				UITweener[] tweeners = arrow.GetComponentsInChildren<UITweener>();
				for (int i = 0; i < tweeners.Length; ++i) 
				{
					tweeners[i].tweenFactor = 0.0f;
					tweeners[i].PlayForward();
				}
			}
		}
		else
		{
			arrow.SetActive( visible );
		}
	}

	private void GraphicAlpha( UnityEngine.UI.Graphic i , float a )
	{
		Color c = i.color;
		c.a = a;
		i.color = c;
	}

    private void SetBrightSideVisible( bool visible )
    {
        selected_bright_side.SetActive(visible);
    }
    #endregion

    #region action
    /// <summary>
    /// Starts a per-frame animation from the speed slider's current value to target_value.
    /// </summary>
    public void SetSpeedBarWithAnimation(float target_value , float duration)
    {
        float original_value = m_speedProgressBar.value;
        StartCoroutine(SetUISliderWithAnimationCoroutine(m_speedProgressBar, original_value, target_value, duration));
    }

    private IEnumerator SetUISliderWithAnimationCoroutine(UISlider slider, float start_value , float target_value , float duration )
    {
        float escape_time = 0;
        while (escape_time <= duration)
        {
            // t is the fraction of the duration elapsed. For example, with duration 0.5 and 0.25
            // elapsed, t = 0.5 and the slider sits halfway between start and target.
            float t = escape_time / duration;
            float mid_value = Mathf.Lerp(start_value, target_value, t);
            slider.value = mid_value;
            yield return null;
            // Elapsed time advances after the yield, so the first frame shows the start value (t =
            // 0).
            escape_time += Time.deltaTime;
        }
    }

    /// <summary>
    /// Passes the end value, duration, ease and the HP slider's transform to
    /// JALVERIO.TweenProgressBar; the returned Tween is not kept.
    /// </summary>
    public void TweenBloodProgressBar( float end_value , float duration , Ease ease )
    {
        Tween t = JALVERIO.TweenProgressBar(end_value, duration, ease, m_hpProgressBar.transform);
    }

    public void TweenSpeedProgressBar ( float end_value , float duration , Ease ease )
    {
        Tween t = JALVERIO.TweenProgressBar (end_value, duration, ease, m_speedProgressBar.transform);
    }

    /// <summary>
    /// Restores the three group positions captured in Awake.
    /// </summary>
    public void ResetBloodBarPosition()
    {
        m_buff_root.localPosition = m_buff_root_init_local_pos;
        m_status_bar.localPosition = m_status_bar_init_local_pos;
        m_arrow_root.localPosition = m_arrow_root_init_local_pos;
    }
    #endregion
}
