using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Components of the card battle scene (CardBattle_scene) and of its summoners.

// The mana stones that dead monsters drop (on ScriptContainer): each shows as picks that fly for a moment at the
// monster's place under the UI's drop root, then wait hidden for the next drop until the scene closes.
public class DropManager : MonoBehaviour
{
    // How long a pick shows (a plain value: nothing in src pins it).
    public const float PICK_SHOW_TIME = 1f;

    public int drop_num;
    private List<GameObject> m_unused_pick_list = new List<GameObject>();

    public void Drop(int num, int display_num, Vector3 position)
    {
        drop_num += num;
        for (int i = 0; i < display_num; i++)
        {
            GameObject pick;
            if (m_unused_pick_list.Count > 0)
            {
                pick = m_unused_pick_list[m_unused_pick_list.Count - 1];
                m_unused_pick_list.RemoveAt(m_unused_pick_list.Count - 1);
                pick.SetActive(true);
            }
            else
            {
                pick = new GameObject("mana_stone_pick");
                BattleSceneUtil.AddChild(BattleSceneUtil.GetDropRoot().gameObject, pick);
            }
            pick.transform.position = BattleSceneUtil.TransformWorldPositonToUIPosition(position);
            StartCoroutine(HidePick(pick));
        }
    }

    private IEnumerator HidePick(GameObject pick)
    {
        yield return new WaitForSeconds(PICK_SHOW_TIME);
        pick.SetActive(false);
        m_unused_pick_list.Add(pick);
    }

    public void ClearUnusedPick()
    {
        foreach (GameObject pick in m_unused_pick_list)
        {
            Destroy(pick);
        }
        m_unused_pick_list.Clear();
    }
}

// The darkening curves of the skill shows (on ScriptContainer): value 1 is dark, 0 lit; the last key's time is the
// length. Plain curves: nothing in src pins them.
public class WarriorBattleSceneConfig : MonoBehaviour
{
    public AnimationCurve dark_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 0.5f));
    public AnimationCurve white_curve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.3f, 0f));
    public AnimationCurve focus_dark_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 0.5f));
    public AnimationCurve focus_white_curve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.2f, 0f));
}

// On a summoner: the effects it plays during a feature camera, when the game's time stands still, run on real time
// at Speed until the close-up ends.
public class FeatureCameraParticleSystem : MonoBehaviour
{
    public float Speed { get; set; } = 1f;
    private List<GameObject> m_particle_list = new List<GameObject>();

    public void AddParticles(GameObject particles)
    {
        m_particle_list.Add(particles);
    }

    public void ClearParticles()
    {
        m_particle_list.Clear();
    }

    void Update()
    {
        m_particle_list.RemoveAll(go => go == null);
        foreach (GameObject go in m_particle_list)
        {
            ParticleIgnoreTimeScale.Step(go, Time.unscaledDeltaTime * Speed - Time.deltaTime);
        }
    }
}

// Lets a scene's particle systems run in real time whatever the battle's time scale (at Speed times real time).
public class ParticleSystemUnscaledTime : MonoBehaviour
{
    public float Speed = 1f;

    void Update()
    {
        ParticleIgnoreTimeScale.Step(gameObject, Time.unscaledDeltaTime * Speed - Time.deltaTime);
    }
}

// The battle simulator (IS_SIMULATOR), a developer tool: its tool window and its entry window.
public class CardBattleSimulatorUI : MonoBehaviour
{
    public static CardBattleSimulatorUI Instance;

    void Awake()
    {
        Instance = this;
    }

    public void SetToolBarVisible(bool visible)
    {
        Transform bar = transform.Find("tool_bar");
        if (bar != null)
        {
            bar.gameObject.SetActive(visible);
        }
    }
}

public class CardBattleSimulatorEntry : MonoBehaviour
{
    public static CardBattleSimulatorEntry Instance;

    void Awake()
    {
        Instance = this;
    }
}
