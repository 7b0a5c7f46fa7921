using UnityEngine;

// Components of the card battle scene whose work comes with the display issue; the state machine only reaches them.

// The mana stones that dead monsters drop (on CardBattle_scene/ScriptContainer). None dropped yet: nothing to clear.
public class DropManager : MonoBehaviour
{
    public void ClearUnusedPick()
    {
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
}

public class CardBattleSimulatorEntry : MonoBehaviour
{
    public static CardBattleSimulatorEntry Instance;

    void Awake()
    {
        Instance = this;
    }
}
