/*
 * Holds the protobuf-net contract for the op_dungeon_scene table, which CardBattleConfigData
 * deserializes from Database bytes and turns into a lookup by floor id. The outer message is a
 * repeated list of DungeonScene entries. Each entry pairs an id with its scene names.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace game_main
{
    // The battle scenes of each dungeon floor (static table "op_dungeon_scene"). The first commit lacks this proto
    // class: its layout here (floor id, scene names by level) is a plain choice.
    [Serializable, ProtoContract(Name = @"op_dungeon_scene")]
    public class op_dungeon_scene : IExtensible
    {
        /// <summary>
        /// Read-only, so protobuf-net fills it by adding to this list rather than replacing it.
        /// </summary>
        private readonly List<DungeonScene> _list = new List<DungeonScene>();
        [ProtoMember(1, Name = @"list", DataFormat = DataFormat.Default)]
        public List<DungeonScene> list
        {
            get { return _list; }
        }

        /// <summary>
        /// Keeps fields the contract does not declare, through protobuf-net's extension support.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

        [Serializable, ProtoContract(Name = @"DungeonScene")]
        public class DungeonScene : IExtensible
        {
            private int _id;
            /// <summary>
            /// An entry without field 1 keeps id 0.
            /// </summary>
            [ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = DataFormat.TwosComplement)]
            public int id
            {
                get { return _id; }
                set { _id = value; }
            }
            /// <summary>
            /// Read-only; it starts empty, so an entry without scene names yields an empty list,
            /// not null.
            /// </summary>
            private readonly List<string> _scene_list = new List<string>();
            [ProtoMember(2, Name = @"scene_list", DataFormat = DataFormat.Default)]
            public List<string> scene_list
            {
                get { return _scene_list; }
            }

            private IExtension extensionObject;
            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        }
    }
}
