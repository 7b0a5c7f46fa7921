// Language ids (ConfigType.LanguageId, the row of the doc_* label tables); 0 is English, the default.
public enum LANGUAGE_TYPE
{
    ENGLISH = 0,
}
