// Sound names played by enum name (only the ones src names).
public enum Enum_Music
{
    Card_Dragon_Eat,
}
