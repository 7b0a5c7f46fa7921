/*
 * Battle-screen UI controller. It pools status widgets and HUD text roots under two roots found in
 * Start, and sends per-unit updates (speed bars, arrows, visibility) across the player and enemy
 * lists. Pooling relies on is_free flags: the Get methods take the first free child in sibling
 * order and clear its flag, and return null when none is free. The Free methods detach a child
 * from its follow target and set the flag again. Show and hide skip dead units; hiding also hides
 * the boss UI, while showing does so only when asked.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class BattleUICtl : MonoBehaviour {
	
	private Transform m_autoBtn;
	private UILabel m_levelLabel;
	private UILabel m_roundLabel;
	private UILabel m_curAttackerInfoLabel;

	private GameObject summoner_status_root = null;
	private GameObject hud_text_root = null;
    private GameObject win_shade;
    private GameObject fail_shade;
    private GameObject win_fail_font_sprite;

    Transform ui_root;
    Transform canvas_root;

    private UILabel error_message_lbl;

	// Use this for initialization
	
	void Awake()
	{

    }

	void Start () 
	{
        // The roots are resolved in Start, so the Get methods only work after Start has run.
        ui_root = Util.GetTrans(BattleSceneUtil.GetSceneRoot(), "UI Root");
        summoner_status_root = Util.GetTrans(ui_root, "summoner_status_root").gameObject;
		hud_text_root = Util.GetTrans (ui_root, "hud_text_root").gameObject;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    public void UpdateCharacterAttackSpeedProgress(List<Summoner> playerList , List<Summoner> enemyList , bool need_tween = false )
    {
        foreach(Summoner s in playerList)
        {
            s.UpdateAttackSpeedProgress(need_tween);
        }
        foreach(Summoner s in enemyList)
        {
            s.UpdateAttackSpeedProgress(need_tween);
        }
    }

	public void UpdateAutoBtn(bool isAutoBattle)
	{
        m_autoBtn.GetComponent<UISprite>().spriteName = isAutoBattle ? "battle_btn_pause" : "battle_btn_play";
    }

	public void HideAutoBtn()
	{
        m_autoBtn.gameObject.SetActive(false);
    }

	public void UpdateLevelLabel(int curLevel)
	{
		// For example, curLevel 3 gives "第3关卡"; UpdateRoundLabel builds "第3回合" the same way.
		m_levelLabel.text = "第" + curLevel + "关卡";
	}

	public void UpdateRoundLabel(int curRound)
	{
		m_roundLabel.text = "第" + curRound + "回合";
	}

	public void UpdateCurAttackerInfo(string name, int id)
	{
		// For example, name "Archer" and id 7 give "Archer (7)".
		m_curAttackerInfoLabel.text = name + " (" + id + ")";
	}

	public void HideAllArrow(List<Summoner> playerList , List<Summoner> enemyList )
	{
		foreach(Summoner s in playerList)
		{
			// Unity's object truth test skips units whose statusView is null or destroyed.
			if(s.statusView)
			{
				s.statusView.HideArrow ();
			}
		}
		foreach(Summoner s in enemyList)
		{
			if(s.statusView)
			{
				s.statusView.HideArrow ();
			}
		}
	}

	/// <summary>
	/// Marks the child as taken before returning it. Every child must carry SummonerBattleStatus,
	/// or status_view is null and the flag read throws.
	/// </summary>
	public Transform GetFreeSummonerStatusWidget()
	{
		foreach (Transform child in summoner_status_root.transform) 
		{
			SummonerBattleStatus status_view = child.GetComponent<SummonerBattleStatus>();
			if (status_view.is_free) 
			{
				status_view.is_free = false;
				return child;
			}
		}
		return null;
	}

	public void FreeSummonerStatusWidget( SummonerBattleStatus status_view )
	{
		// A freed widget is hidden with alpha 0 rather than deactivated. Its follow target is
		// cleared and disabled so it stops tracking its unit.
		status_view.GetComponent<UIWidget>().alpha = 0.0f;
		UIFollowTarget follow_target = status_view.GetComponent<UIFollowTarget> ();
		follow_target.target = null;
		follow_target.enabled = false;
		status_view.is_free = true;
	}

	public Transform GetFreeHudTextRoot()
	{
		foreach (Transform root in hud_text_root.transform)
		{
			HudTextController h = root.GetComponent<HudTextController> ();
			if (h.is_free) 
			{
				h.is_free = false;
				return root;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlike FreeSummonerStatusWidget, this does not change any alpha.
	/// </summary>
	public void FreeHudTextRoot( HudTextController hud_text )
	{
		UIFollowTarget follow_target = hud_text.GetComponent<UIFollowTarget> ();
		follow_target.target = null;
		follow_target.enabled = false;
		hud_text.is_free = true;
	}

	public void HideAllInfoContainer( List<Summoner> player_list , List<Summoner> enemy_list )
	{
		for (int i = 0; i < player_list.Count; ++i) 
		{
			// Units with is_die set are left untouched, here and in ShowAllInfoContainer.
			if (!player_list [i].is_die) 
			{
				player_list [i].statusView.GetComponent<UIWidget> ().alpha = 0.0f;
			}
		}
		for ( int i = 0 ; i < enemy_list.Count ; ++i ) 
		{
			if ( !enemy_list[i].is_die ) 
			{
				enemy_list[i].statusView.GetComponent<UIWidget>().alpha = 0.0f;
			}
		}
		BattleSceneUtil.HideBossUI ();
	}

	public void ShowAllInfoContainer( List<Summoner> player_list , List<Summoner> enemy_list , bool is_show_boss_ui )
	{
		for (int i = 0; i < player_list.Count; ++i) 
		{
			if (!player_list [i].is_die) 
			{
				player_list [i].statusView.GetComponent<UIWidget> ().alpha = 1.0f;
			}
		}
		for ( int i = 0 ; i < enemy_list.Count ; ++i ) 
		{
			if ( !enemy_list[i].is_die ) 
			{
				enemy_list[i].statusView.GetComponent<UIWidget>().alpha = 1.0f;
			}
		}
		if ( is_show_boss_ui )
		{
			BattleSceneUtil.ShowBossUI ();
		}
	}

    #region show win/fail flag
    /// <summary>
    /// Win and Fail each turn on their own shade but share one font sprite, switching its sprite
    /// name to "win" or "fail".
    /// </summary>
    public void Win()
    {
        win_shade.SetActive( true );

        UISprite font_sprite = win_fail_font_sprite.GetComponent<UISprite>();
        font_sprite.spriteName = "win";
        win_fail_font_sprite.SetActive( true );
    }
    public void Fail()
    {
        fail_shade.SetActive( true );

        UISprite font_sprite = win_fail_font_sprite.GetComponent<UISprite>();
        font_sprite.spriteName = "fail";
        win_fail_font_sprite.SetActive( true );
    }

    public void ShowErrorMessage( string text )
    {
        error_message_lbl.text = text;
    }
    #endregion

    #region speed bar
    /// <summary>
    /// Starts every unit's bar animation, then waits duration seconds of scaled time, so a caller
    /// yielding on this resumes once the bars are due to finish.
    /// </summary>
    public IEnumerator UpdateAllSpeedBarWithAnimation(List<Summoner> playerList, List<Summoner> enemyList, float duration)
    {
        foreach ( Summoner s in playerList ) 
        {
            s.UpdateSpeedBarWithAnimation( duration );
        }
        foreach ( Summoner s in enemyList ) 
        {
            s.UpdateSpeedBarWithAnimation( duration );
        }
        yield return new WaitForSeconds(duration);
    }
    #endregion
}
