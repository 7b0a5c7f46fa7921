/// <summary>
/// Mutable holder through which a delayed resend hands back the gem count it granted.
/// </summary>
public class IapGem
{
	public IapGem(int gem_num)
	{
		this.m_gem_num = gem_num;
	}

	public int m_gem_num;
}
