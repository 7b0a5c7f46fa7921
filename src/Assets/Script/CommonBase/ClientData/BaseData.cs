/// <summary>
/// 数据基类: a config class that fills itself from JSON (BaseDataUtil); its ToString() writes it back.
/// An interface because the classes declare TryParse without override.
/// </summary>
public interface BaseData
{
    bool TryParse(JSONObject json);
}
