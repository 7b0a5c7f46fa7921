using ProtoBuf;
using System;
using System.Collections.Generic;

namespace game_main
{
    // The battle's general effects (static table "op_general_effect"), and with the same layout the stand-ins for
    // skill effects not yet downloaded ("op_default_skill_effect"): EffectInfos by their id. The first commit lacks
    // the proto classes of these tables: this layout is a plain choice.
    [Serializable, ProtoContract(Name = @"op_general_effect")]
    public class op_general_effect : IExtensible
    {
        private readonly List<EffectInfo> _list = new List<EffectInfo>();
        [ProtoMember(1, Name = @"list", DataFormat = DataFormat.Default)]
        public List<EffectInfo> list
        {
            get { return _list; }
        }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
