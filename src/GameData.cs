/*
 * protobuf-net contract for the skill effect table read by GameData: a repeated list of
 * SkillEffect rows, each holding an id and a list of ints. Unknown fields are kept through
 * IExtensible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace game_main
{
    [ProtoContract(Name=@"game_skill_effect")]
    [Serializable]
    public class game_skill_effect : IExtensible
    {
      private IExtension extensionObject;
      private readonly System.Collections.Generic.List<SkillEffect> _list = new System.Collections.Generic.List<SkillEffect>();
      [ProtoMember(1, Name=@"list", DataFormat = DataFormat.Default)]
      public System.Collections.Generic.List<SkillEffect> list
      {
        get { return _list; }
      }

      IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      {
        return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
      }

        [ProtoContract(Name=@"SkillEffect")]
        [Serializable]
        public class SkillEffect : IExtensible
        {
          private IExtension extensionObject;
          private int _id;
          /// <summary>
          /// id uses tag 2 while the member declared after it uses tag 1, so the tags, not
          /// declaration order, must match the stored data.
          /// </summary>
          [ProtoMember(2, IsRequired = false, Name=@"id", DataFormat = DataFormat.TwosComplement)]
          [DefaultValue(default(int))]
          public int id
          {
            get { return _id; }
            set { _id = value; }
          }
          private readonly System.Collections.Generic.List<int> _list = new System.Collections.Generic.List<int>();
          /// <summary>
          /// Repeated int values, each read as a varint. The readonly list is filled in place when
          /// deserializing.
          /// </summary>
          [ProtoMember(1, Name=@"list", DataFormat = DataFormat.TwosComplement)]
          public System.Collections.Generic.List<int> list
          {
            get { return _list; }
          }

          IExtension IExtensible.GetExtensionObject(bool createIfMissing)
          {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
          }
        }
    }
}
