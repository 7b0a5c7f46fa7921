/// <summary>
/// Plain data holder for a model name, an integer type and a boolean is_guiding flag.
/// </summary>
public class DragonFeedInput
{
	public string dragon_model_name;
	public int dragon_type;
	public bool is_guiding;
}
