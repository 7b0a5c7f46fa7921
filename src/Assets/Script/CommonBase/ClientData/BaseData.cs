// Data that reads itself from JSON (BaseDataUtil parses lists and dictionaries of it).
public interface BaseData
{
    bool TryParse(JSONObject json);
}
