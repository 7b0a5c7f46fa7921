// Until CSharp_by_protobuf/DocmData.cs (the static data issue) comes into the build: the one member the BSM
// rules use, answering as the real one does for an id its table lacks. Delete this file then.
public class DocmData
{
    public static string GetSkillEffectNameById(int id)
    {
        return "not exist: " + id;
    }
}
