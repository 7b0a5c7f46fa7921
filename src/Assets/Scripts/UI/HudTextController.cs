/*
 * Routes six kinds of floating battle text to six child HudTextWrapper components, one wrapper per
 * kind, which Awake finds by name. Each Show method passes an icon name and a string to its own
 * wrapper. Only the skill-name path supplies an icon; the others pass an empty icon name.
 * IgnoreTimeScale and SetSpeed send the same setting to all six wrappers, so they must run after
 * Awake has resolved the children. is_free is the pool flag that BattleUICtl reads and clears when
 * it hands out a root, and sets again when the root is returned.
 */
using UnityEngine;

public class HudTextController : MonoBehaviour 
{
	/// <summary>
	/// Pool flag: true means this root can be handed out. GetFreeHudTextRoot clears it and
	/// FreeHudTextRoot sets it again.
	/// </summary>
	public bool is_free;

	HudTextWrapper hud_jineng;
	HudTextWrapper hud_huifuzhi;
	HudTextWrapper hud_buff;
	HudTextWrapper hud_shanghaizhi;
	HudTextWrapper hud_debuff;
	HudTextWrapper hud_shanghaileixing;

	/// <summary>
	/// Each child must exist under exactly these names, or Find returns null and the GetComponent
	/// call on it throws.
	/// </summary>
	void Awake () 
	{
		hud_jineng = transform.Find ("hud_jineng").GetComponent<HudTextWrapper> ();
		hud_huifuzhi = transform.Find ("hud_huifuzhi").GetComponent<HudTextWrapper> ();
		hud_buff = transform.Find ("hud_buff").GetComponent<HudTextWrapper> ();
		hud_shanghaizhi = transform.Find ("hud_shanghaizhi").GetComponent<HudTextWrapper> ();
		hud_debuff = transform.Find ("hud_debuff").GetComponent<HudTextWrapper> ();
		hud_shanghaileixing = transform.Find ("hud_shanghaileixing").GetComponent<HudTextWrapper> ();
	}

	public void IgnoreTimeScale( bool ignore )
	{
		hud_jineng.IgnoreTimeScale (ignore);
		hud_huifuzhi.IgnoreTimeScale (ignore);
		hud_buff.IgnoreTimeScale (ignore);
		hud_shanghaizhi.IgnoreTimeScale (ignore);
		hud_debuff.IgnoreTimeScale (ignore);
		hud_shanghaileixing.IgnoreTimeScale (ignore);
	}

	public void SetSpeed( float speed )
	{
		hud_jineng.SetSpeed (speed);
		hud_huifuzhi.SetSpeed (speed);
		hud_buff.SetSpeed (speed);
		hud_shanghaizhi.SetSpeed (speed);
		hud_debuff.SetSpeed (speed);
		hud_shanghaileixing.SetSpeed (speed);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShowSkillName( BSMSkill skill )
	{
		// The icon name is built from the skill id and the card-skill icon type, and the label is
		// the skill's name.
		hud_jineng.ShowText( BattleSceneUtil.GetIconName( EnumIconType.CardSkill , skill.skill_id ) , skill.skill_name );
	}

	public void ShowCuredValue( string text )
	{
		// An empty icon name is passed, so only the text is shown; the same holds for the four
		// methods below.
		hud_huifuzhi.ShowText (string.Empty, text);
	}

	public void ShowBuffName( string text )
	{
		hud_buff.ShowText (string.Empty, text);
	}

	public void ShowDamageValue( string text )
	{
		hud_shanghaizhi.ShowText (string.Empty, text);
	}

	public void ShowDebuffName( string text )
	{
		hud_debuff.ShowText (string.Empty, text);
	}

	public void ShowDamageType( string text )
	{
		hud_shanghaileixing.ShowText (string.Empty, text);
	}

}
