// The namespace BattleLog names in a using; nothing else of it is used.
namespace TyrantBattle.Util
{
}
