// Parts of a skill show (SkillShow), with the members the battle reads so far; the display issue completes them.
public class EffectInfo
{
    public string fileName;
}

public class PlayAttackEffectInfo
{
    public AttackEffectInfo attack_effect_info;
}

public class AttackEffectInfo
{
    public EffectInfo effect;
}

public class ShootBulletInfo
{
    public Bullet bullet;
}

public class Bullet
{
    public EffectInfo effect;
}
