// Result of Util.CheckInputName / CheckInputNickName.
public enum EnumErrType
{
	none,
	name_empty_err,
	name_short_err,
	name_length_err,
	name_sp_char_err,
}
