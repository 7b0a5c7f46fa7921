/*
 * Defines protobuf-net message classes. Game itself is an empty container, and the nested types
 * are the messages. Bonus and NumList each carry a repeated int field 1, and NumListList carries a
 * repeated NumList field 1, which forms a list of int lists. Every type implements IExtensible, so
 * fields that are not recognised during deserialization are kept in its extension object.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;

namespace game_main
{
    [Serializable, ProtoContract(Name = @"Game")]
    public class Game : IExtensible
    {
        private IExtension extensionObject;

        public Game()
        {
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            // The extension object is created lazily only when createIfMissing is true. It is
            // stored back into the field through ref.
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        [Serializable, ProtoContract(Name = @"Bonus")]
        public class Bonus : IExtensible
        {
            private IExtension extensionObject;
            /// <summary>
            /// The list is readonly and exposed by a getter only, so it is never null.
            /// Deserialization fills the existing list instead of replacing it.
            /// </summary>
            private readonly List<int> _list = new List<int>();

            public Bonus()
            {
            }

            /// <summary>
            /// TwosComplement writes ints as plain varints, so a negative value such as -1 takes
            /// ten bytes.
            /// </summary>
            [ProtoMember(1, Name=@"list", DataFormat = DataFormat.TwosComplement)]
            public List<int> list
            {
                get { return _list; }
            }

            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            {
                return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
            }
        }

        [Serializable, ProtoContract(Name = @"NumListList")]
        public class NumListList : IExtensible
        {
            private IExtension extensionObject;
            private readonly List<Game.NumList> _list = new List<Game.NumList>();

            public NumListList()
            {
            }

            /// <summary>
            /// Each NumList is written as a length-prefixed nested message. For example,
            /// [[1,2],[3]] becomes two entries of field 1.
            /// </summary>
            [ProtoMember(1, Name=@"list", DataFormat = DataFormat.Default)]
            public List<Game.NumList> list
            {
                get { return _list; }
            }

            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            {
                return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
            }
        }

        [Serializable, ProtoContract(Name = @"NumList")]
        public class NumList : IExtensible
        {
            private IExtension extensionObject;
            private readonly List<int> _list = new List<int>();

            public NumList()
            {
            }

            [ProtoMember(1, Name=@"list", DataFormat = DataFormat.TwosComplement)]
            public List<int> list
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
