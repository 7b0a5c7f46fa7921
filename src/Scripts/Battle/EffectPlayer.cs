// Plays the battle's particle effects. Nothing plays them yet (the display issue does), so there is nothing to clear.
public class EffectPlayer
{
    public static readonly EffectPlayer Instance = new EffectPlayer();

    public void ClearUnUsedParticleEffects()
    {
    }
}
