/*
 * Declares protobuf-net message contracts for game data: a flat set of battle values
 * (game_battle_const) and three list containers (game_card_dob, game_card_skill,
 * game_card_ability_new) whose nested classes form trees of messages. The classes only hold data;
 * protobuf-net reads and writes them by the tag number in each ProtoMember attribute, so property
 * names play no part on the wire. Scalars start at zero or null and are left out of the output at
 * that value. Repeated fields are get-only lists filled in place while reading, and every class
 * keeps an extension object for fields whose tags it does not declare.
 */
namespace game_main {
    /// <summary>
    /// Serializable only opts the type into .NET runtime serialization; protobuf-net relies on
    /// ProtoContract and ProtoMember instead. The contract Name shows up in generated schemas but
    /// not in the bytes, so stored payloads depend only on the tag numbers and DataFormats below.
    /// Changing a tag or a format makes old data be misread, while renaming a property is harmless.
    /// </summary>
    [System.Serializable, ProtoBuf.ProtoContract(Name=@"game_battle_const")]
    public class game_battle_const : ProtoBuf.IExtensible {
        /// <summary>
        /// protobuf-net creates instances through this parameterless constructor while reading, so
        /// every field starts at its declared initialiser (zero, null or an empty list) before the
        /// payload is applied.
        /// </summary>
        public game_battle_const() {}

        /// <summary>
        /// The backing field starts at 0, matching the DefaultValue below, so a message that omits
        /// tag 1 leaves a0 at 0.
        /// </summary>
        private int _a0 = default(int);
        /// <summary>
        /// Tag 1 with TwosComplement is written as a plain varint: the key byte is (1 &lt;&lt; 3) |
        /// 0 = 8, and a value such as 300 follows as the two bytes 0xAC 0x02. Because DefaultValue
        /// is 0, protobuf-net skips the field while it holds 0, so a reader cannot tell 0 from
        /// absent. A negative value such as -1 is sign-extended to 64 bits and costs ten bytes.
        /// </summary>
        [ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"a0", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a0 {
            get { return _a0; }
            set { _a0 = value; }
        }
        private int _a1 = default(int);
        /// <summary>
        /// Each scalar from a0 to a24 uses the tag one above the number in its name (a1 is 2, a24
        /// is 25). A new member needs a tag that no other member of this class already uses, or the
        /// two would compete for the same bytes.
        /// </summary>
        [ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"a1", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a1 {
            get { return _a1; }
            set { _a1 = value; }
        }
        private int _a2 = default(int);
        [ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"a2", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a2 {
            get { return _a2; }
            set { _a2 = value; }
        }
        private int _a3 = default(int);
        [ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"a3", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a3 {
            get { return _a3; }
            set { _a3 = value; }
        }
        private int _a4 = default(int);
        [ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"a4", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a4 {
            get { return _a4; }
            set { _a4 = value; }
        }
        private int _a5 = default(int);
        [ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"a5", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a5 {
            get { return _a5; }
            set { _a5 = value; }
        }
        private int _a6 = default(int);
        [ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"a6", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a6 {
            get { return _a6; }
            set { _a6 = value; }
        }
        private int _a7 = default(int);
        [ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"a7", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a7 {
            get { return _a7; }
            set { _a7 = value; }
        }
        private int _a8 = default(int);
        [ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"a8", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a8 {
            get { return _a8; }
            set { _a8 = value; }
        }
        private int _a9 = default(int);
        [ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"a9", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a9 {
            get { return _a9; }
            set { _a9 = value; }
        }
        private int _a10 = default(int);
        [ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"a10", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a10 {
            get { return _a10; }
            set { _a10 = value; }
        }
        private int _a11 = default(int);
        [ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"a11", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a11 {
            get { return _a11; }
            set { _a11 = value; }
        }
        private int _a12 = default(int);
        [ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"a12", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a12 {
            get { return _a12; }
            set { _a12 = value; }
        }
        private int _a13 = default(int);
        [ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"a13", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a13 {
            get { return _a13; }
            set { _a13 = value; }
        }
        private int _a14 = default(int);
        [ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"a14", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a14 {
            get { return _a14; }
            set { _a14 = value; }
        }
        private int _a15 = default(int);
        [ProtoBuf.ProtoMember(16, IsRequired = false, Name = @"a15", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a15 {
            get { return _a15; }
            set { _a15 = value; }
        }
        private int _a16 = default(int);
        [ProtoBuf.ProtoMember(17, IsRequired = false, Name = @"a16", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a16 {
            get { return _a16; }
            set { _a16 = value; }
        }
        private int _a17 = default(int);
        [ProtoBuf.ProtoMember(18, IsRequired = false, Name = @"a17", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a17 {
            get { return _a17; }
            set { _a17 = value; }
        }
        private int _a18 = default(int);
        [ProtoBuf.ProtoMember(19, IsRequired = false, Name = @"a18", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a18 {
            get { return _a18; }
            set { _a18 = value; }
        }
        private float _a19 = default(float);
        /// <summary>
        /// a19 is the only float in game_battle_const. FixedSize writes it as four little-endian
        /// bytes under wire type 5, so its key is (20 &lt;&lt; 3) | 5 = 165, sent as the varint
        /// bytes 0xA5 0x01. Switching it to TwosComplement or to an int property would break
        /// reading data already written.
        /// </summary>
        [ProtoBuf.ProtoMember(20, IsRequired = false, Name = @"a19", DataFormat = ProtoBuf.DataFormat.FixedSize)]
        [System.ComponentModel.DefaultValue(default(float))]
        public float a19 {
            get { return _a19; }
            set { _a19 = value; }
        }
        private int _a20 = default(int);
        [ProtoBuf.ProtoMember(21, IsRequired = false, Name = @"a20", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a20 {
            get { return _a20; }
            set { _a20 = value; }
        }
        private int _a21 = default(int);
        [ProtoBuf.ProtoMember(22, IsRequired = false, Name = @"a21", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a21 {
            get { return _a21; }
            set { _a21 = value; }
        }
        private int _a22 = default(int);
        [ProtoBuf.ProtoMember(23, IsRequired = false, Name = @"a22", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a22 {
            get { return _a22; }
            set { _a22 = value; }
        }
        private int _a23 = default(int);
        [ProtoBuf.ProtoMember(24, IsRequired = false, Name = @"a23", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a23 {
            get { return _a23; }
            set { _a23 = value; }
        }
        private int _a24 = default(int);
        [ProtoBuf.ProtoMember(25, IsRequired = false, Name = @"a24", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a24 {
            get { return _a24; }
            set { _a24 = value; }
        }
        /// <summary>
        /// The list is readonly and has no setter: protobuf-net appends each element it reads into
        /// this same instance. Merging a second payload into an existing object therefore extends
        /// the list, while scalars are simply overwritten.
        /// </summary>
        private readonly System.Collections.Generic.List<int> _a55 = new System.Collections.Generic.List<int>();
        /// <summary>
        /// Tag 56 follows directly on tag 25, so tags 26 to 55 are not declared. If a payload
        /// carries any of them, protobuf-net keeps them in the extension object instead of dropping
        /// them. Without IsPacked, each element gets its own key, so [5, 7] becomes 0xC0 0x03 0x05
        /// 0xC0 0x03 0x07. An empty list writes nothing and reads back as empty.
        /// </summary>
        [ProtoBuf.ProtoMember(56, Name=@"a55", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public System.Collections.Generic.List<int> a55 {
            get { return _a55; }
        }
    
        /// <summary>
        /// a56 has the same shape as a55 under tag 57. The two lists are read independently, and
        /// nothing here ties their lengths together.
        /// </summary>
        private readonly System.Collections.Generic.List<int> _a56 = new System.Collections.Generic.List<int>();
        [ProtoBuf.ProtoMember(57, Name=@"a56", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public System.Collections.Generic.List<int> a56 {
            get { return _a56; }
        }
    
        /// <summary>
        /// a57 to a59 resume the scalar pattern at tags 58 to 60, still one above the number in
        /// each name, and are likewise omitted at 0.
        /// </summary>
        private int _a57 = default(int);
        [ProtoBuf.ProtoMember(58, IsRequired = false, Name = @"a57", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a57 {
            get { return _a57; }
            set { _a57 = value; }
        }
        private int _a58 = default(int);
        [ProtoBuf.ProtoMember(59, IsRequired = false, Name = @"a58", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a58 {
            get { return _a58; }
            set { _a58 = value; }
        }
        private int _a59 = default(int);
        [ProtoBuf.ProtoMember(60, IsRequired = false, Name = @"a59", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int a59 {
            get { return _a59; }
            set { _a59 = value; }
        }

        /// <summary>
        /// This holds the raw fields this contract does not declare. protobuf-net creates it the
        /// first time such a field is met while reading and writes its contents back on
        /// serialization, so unknown data survives a read-write round trip; it stays null
        /// otherwise.
        /// </summary>
        private ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// This is an explicit interface implementation, reachable only through an IExtensible
        /// reference. Extensible.GetExtensionObject returns the existing store or, when
        /// createIfMissing is true and none exists, creates one and assigns it through the ref
        /// parameter.
        /// </summary>
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
    
    /// <summary>
    /// This root message holds a single repeated field of Card entries. Everything else about a
    /// card lives in the nested contracts below, which form the tree Card → CardSlg and Card →
    /// CardBuff → PosBuf.
    /// </summary>
    [System.Serializable, ProtoBuf.ProtoContract(Name=@"game_card_dob")]
    public class game_card_dob : ProtoBuf.IExtensible {
        public game_card_dob() {}
        
        /// <summary>
        /// Each element of tag 1 is a length-delimited Card message, appended in the order it
        /// appears in the payload. Nothing here indexes cards by id, so duplicate ids are kept as
        /// separate entries.
        /// </summary>
        private readonly System.Collections.Generic.List<game_card_dob.Card> _list = new System.Collections.Generic.List<game_card_dob.Card>();
        [ProtoBuf.ProtoMember(1, Name=@"list", DataFormat = ProtoBuf.DataFormat.Default)]
        public System.Collections.Generic.List<game_card_dob.Card> list {
            get { return _list; }
        }
    
        private ProtoBuf.IExtension extensionObject;
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
                      /// <summary>
                      /// One card record: an id, several int and Game.NumList lists, and two kinds
                      /// of nested message, with s_slg held singly and b held as a list. Its tags 1
                      /// to 8 are local to Card and do not clash with the tags of the enclosing
                      /// message.
                      /// </summary>
                      [System.Serializable, ProtoBuf.ProtoContract(Name=@"Card")]
            public class Card : ProtoBuf.IExtensible {
              public Card() {}
              
                /// <summary>
                /// id is omitted on the wire when it is 0, so a card with id 0 reads back the same
                /// as one that sent no id.
                /// </summary>
                private int _id = default(int);
                [ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"id", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
                [System.ComponentModel.DefaultValue(default(int))]
                public int id {
                  get { return _id; }
                  set { _id = value; }
                }
                /// <summary>
                /// This repeated int under tag 2 is unpacked, so each element carries the key byte
                /// (2 &lt;&lt; 3) | 0 = 0x10 before its varint.
                /// </summary>
                private readonly System.Collections.Generic.List<int> _a = new System.Collections.Generic.List<int>();
                [ProtoBuf.ProtoMember(2, Name=@"a", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
                public System.Collections.Generic.List<int> a {
                  get { return _a; }
                }
                
                /// <summary>
                /// trophy_type and s both hold Game.NumList sub-messages, under tags 3 and 4. Each
                /// element is its own length-delimited entry, and the two lists can differ in
                /// length.
                /// </summary>
                private readonly System.Collections.Generic.List<Game.NumList> _trophy_type = new System.Collections.Generic.List<Game.NumList>();
                [ProtoBuf.ProtoMember(3, Name=@"trophy_type", DataFormat = ProtoBuf.DataFormat.Default)]
                public System.Collections.Generic.List<Game.NumList> trophy_type {
                  get { return _trophy_type; }
                }
                
                private readonly System.Collections.Generic.List<Game.NumList> _s = new System.Collections.Generic.List<Game.NumList>();
                [ProtoBuf.ProtoMember(4, Name=@"s", DataFormat = ProtoBuf.DataFormat.Default)]
                public System.Collections.Generic.List<Game.NumList> s {
                  get { return _s; }
                }
                /// <summary>
                /// s_slg is a single optional sub-message. It stays null unless the payload
                /// contains tag 5, and a null value is not written, so code reading s_slg must
                /// handle null.
                /// </summary>
                private game_card_dob.Card.CardSlg _s_slg = null;
                [ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"s_slg", DataFormat = ProtoBuf.DataFormat.Default)]
                [System.ComponentModel.DefaultValue(null)]
                public game_card_dob.Card.CardSlg s_slg {
                  get { return _s_slg; }
                  set { _s_slg = value; }
                }
                /// <summary>
                /// b holds CardBuff sub-messages under tag 6. Each of them may carry a PosBuf and
                /// its own list of Game.NumList.
                /// </summary>
                private readonly System.Collections.Generic.List<game_card_dob.Card.CardBuff> _b = new System.Collections.Generic.List<game_card_dob.Card.CardBuff>();
                [ProtoBuf.ProtoMember(6, Name=@"b", DataFormat = ProtoBuf.DataFormat.Default)]
                public System.Collections.Generic.List<game_card_dob.Card.CardBuff> b {
                  get { return _b; }
                }
                
                /// <summary>
                /// form and model are plain repeated ints under tags 7 and 8. Nothing in this class
                /// relates their elements to each other or to the other lists.
                /// </summary>
                private readonly System.Collections.Generic.List<int> _form = new System.Collections.Generic.List<int>();
                [ProtoBuf.ProtoMember(7, Name=@"form", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
                public System.Collections.Generic.List<int> form {
                  get { return _form; }
                }
                
                private readonly System.Collections.Generic.List<int> _model = new System.Collections.Generic.List<int>();
                [ProtoBuf.ProtoMember(8, Name=@"model", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
                public System.Collections.Generic.List<int> model {
                  get { return _model; }
                }

                /// <summary>
                /// Unknown fields inside a card are stored on each Card instance, so they stay with
                /// the entry they came from when the list is written back.
                /// </summary>
                private ProtoBuf.IExtension extensionObject;
                ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                  { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
                      /// <summary>
                      /// CardSlg is the contract for s_slg: two scalar ints at tags 1 and 2, both
                      /// omitted at 0, plus a repeated int at tag 3. These tag numbers are scoped
                      /// to this message, so reusing 1 to 3 does not conflict with Card's tags.
                      /// </summary>
                      [System.Serializable, ProtoBuf.ProtoContract(Name=@"CardSlg")]
                  public class CardSlg : ProtoBuf.IExtensible {
                    public CardSlg() {}
                    
                      private int _a0 = default(int);
                      [ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"a0", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
                      [System.ComponentModel.DefaultValue(default(int))]
                      public int a0 {
                        get { return _a0; }
                        set { _a0 = value; }
                      }
                      private int _a1 = default(int);
                      [ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"a1", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
                      [System.ComponentModel.DefaultValue(default(int))]
                      public int a1 {
                        get { return _a1; }
                        set { _a1 = value; }
                      }
                      /// <summary>
                      /// a2 is get-only like every list in these contracts, so callers fill it with
                      /// Add or AddRange rather than assigning a new list.
                      /// </summary>
                      private readonly System.Collections.Generic.List<int> _a2 = new System.Collections.Generic.List<int>();
                      [ProtoBuf.ProtoMember(3, Name=@"a2", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
                      public System.Collections.Generic.List<int> a2 {
                        get { return _a2; }
                      }

                      private ProtoBuf.IExtension extensionObject;
                      ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
                  }
              
                      /// <summary>
                      /// CardBuff is one element of Card.b: an optional PosBuf at tag 1 and a list
                      /// of Game.NumList at tag 2.
                      /// </summary>
                      [System.Serializable, ProtoBuf.ProtoContract(Name=@"CardBuff")]
                  public class CardBuff : ProtoBuf.IExtensible {
                    public CardBuff() {}
                    
                      /// <summary>
                      /// a is null unless tag 1 is present. A CardBuff with only r set serializes
                      /// without any PosBuf bytes, so readers of a must check for null.
                      /// </summary>
                      private game_card_dob.Card.CardBuff.PosBuf _a = null;
                      [ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"a", DataFormat = ProtoBuf.DataFormat.Default)]
                      [System.ComponentModel.DefaultValue(null)]
                      public game_card_dob.Card.CardBuff.PosBuf a {
                        get { return _a; }
                        set { _a = value; }
                      }
                      /// <summary>
                      /// r keeps payload order and may be empty whether or not a is set.
                      /// </summary>
                      private readonly System.Collections.Generic.List<Game.NumList> _r = new System.Collections.Generic.List<Game.NumList>();
                      [ProtoBuf.ProtoMember(2, Name=@"r", DataFormat = ProtoBuf.DataFormat.Default)]
                      public System.Collections.Generic.List<Game.NumList> r {
                        get { return _r; }
                      }
                    
                      private ProtoBuf.IExtension extensionObject;
                      ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
                            /// <summary>
                            /// PosBuf is the innermost message of the card tree, with one int at
                            /// tag 1 and a repeated int at tag 2. It is reached as
                            /// game_card_dob.Card.CardBuff.PosBuf.
                            /// </summary>
                            [System.Serializable, ProtoBuf.ProtoContract(Name=@"PosBuf")]
                        public class PosBuf : ProtoBuf.IExtensible {
                          public PosBuf() {}
                          
                          private int _a0 = default(int);
                          [ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"a0", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
                          [System.ComponentModel.DefaultValue(default(int))]
                          public int a0 {
                            get { return _a0; }
                            set { _a0 = value; }
                          }
                          /// <summary>
                          /// a1 is unpacked like the other int lists: [3, 4] is written as 0x10
                          /// 0x03 0x10 0x04.
                          /// </summary>
                          private readonly System.Collections.Generic.List<int> _a1 = new System.Collections.Generic.List<int>();
                          [ProtoBuf.ProtoMember(2, Name=@"a1", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
                          public System.Collections.Generic.List<int> a1 {
                            get { return _a1; }
                          }

                          private ProtoBuf.IExtension extensionObject;
                          ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                            { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
                        }
                  
              }
        
    }
    }

    /// <summary>
    /// This is the root for skill data: a repeated CardSkill at tag 1. CardSkill nests three
    /// further contracts, Effect (with its own Defend), MasterEffect and MasterEffectItem, and the
    /// last two are reached only through u_new.
    /// </summary>
    [System.Serializable, ProtoBuf.ProtoContract(Name=@"game_card_skill")]
    public class game_card_skill : ProtoBuf.IExtensible {
        public game_card_skill() {}
        
        /// <summary>
        /// Entries are appended in payload order. An empty list is not written at all, so a payload
        /// without tag 1 reads back as an empty list, not null.
        /// </summary>
        private readonly System.Collections.Generic.List<game_card_skill.CardSkill> _list = new System.Collections.Generic.List<game_card_skill.CardSkill>();
        [ProtoBuf.ProtoMember(1, Name=@"list", DataFormat = ProtoBuf.DataFormat.Default)]
        public System.Collections.Generic.List<game_card_skill.CardSkill> list {
            get { return _list; }
        }
    
        private ProtoBuf.IExtension extensionObject;
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
            /// <summary>
            /// One skill entry, with two lists first, then two forms of Effect, then id at tag 5
            /// and u_new at tag 6. Readers match fields by tag whatever order they arrive in, so
            /// the declaration order only matters for tag assignment.
            /// </summary>
            [System.Serializable, ProtoBuf.ProtoContract(Name=@"CardSkill")]
    public class CardSkill : ProtoBuf.IExtensible {
      public CardSkill() {}
      
        /// <summary>
        /// a is an unpacked repeated int under tag 1, key byte 0x08 per element.
        /// </summary>
        private readonly System.Collections.Generic.List<int> _a = new System.Collections.Generic.List<int>();
        [ProtoBuf.ProtoMember(1, Name=@"a", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public System.Collections.Generic.List<int> a {
          get { return _a; }
        }
        
        private readonly System.Collections.Generic.List<Game.NumList> _u = new System.Collections.Generic.List<Game.NumList>();
        [ProtoBuf.ProtoMember(2, Name=@"u", DataFormat = ProtoBuf.DataFormat.Default)]
        public System.Collections.Generic.List<Game.NumList> u {
          get { return _u; }
        }
        /// <summary>
        /// p and the list n share the Effect type. p at tag 3 is a single optional Effect that
        /// stays null when absent, while n at tag 4 collects any number of them.
        /// </summary>
        private game_card_skill.CardSkill.Effect _p = null;
        [ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"p", DataFormat = ProtoBuf.DataFormat.Default)]
        [System.ComponentModel.DefaultValue(null)]
        public game_card_skill.CardSkill.Effect p {
          get { return _p; }
          set { _p = value; }
        }
        private readonly System.Collections.Generic.List<game_card_skill.CardSkill.Effect> _n = new System.Collections.Generic.List<game_card_skill.CardSkill.Effect>();
        [ProtoBuf.ProtoMember(4, Name=@"n", DataFormat = ProtoBuf.DataFormat.Default)]
        public System.Collections.Generic.List<game_card_skill.CardSkill.Effect> n {
          get { return _n; }
        }
        
        /// <summary>
        /// Like the other scalar ids, id at tag 5 is skipped when 0, key byte (5 &lt;&lt; 3) | 0 =
        /// 0x28 otherwise.
        /// </summary>
        private int _id = default(int);
        [ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"id", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int id {
          get { return _id; }
          set { _id = value; }
        }
        /// <summary>
        /// u_new wraps a MasterEffect at tag 6. It is null when tag 6 is absent, and even when
        /// present its inner list may be empty, so both levels need checking.
        /// </summary>
        private game_card_skill.CardSkill.MasterEffect _u_new = null;
        [ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"u_new", DataFormat = ProtoBuf.DataFormat.Default)]
        [System.ComponentModel.DefaultValue(null)]
        public game_card_skill.CardSkill.MasterEffect u_new {
          get { return _u_new; }
          set { _u_new = value; }
        }

        private ProtoBuf.IExtension extensionObject;
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
          /// <summary>
          /// Effect is used both singly (p) and in a list (n): an int t at tag 1, an optional
          /// Defend at tag 2, and a list of Game.NumList at tag 3.
          /// </summary>
          [System.Serializable, ProtoBuf.ProtoContract(Name=@"Effect")]
      public class Effect : ProtoBuf.IExtensible {
        public Effect() {}
        
          private int _t = default(int);
          [ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"t", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
          [System.ComponentModel.DefaultValue(default(int))]
          public int t {
            get { return _t; }
            set { _t = value; }
          }
          /// <summary>
          /// d stays null unless tag 2 is present in this Effect's bytes.
          /// </summary>
          private game_card_skill.CardSkill.Effect.Defend _d = null;
          [ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"d", DataFormat = ProtoBuf.DataFormat.Default)]
          [System.ComponentModel.DefaultValue(null)]
          public game_card_skill.CardSkill.Effect.Defend d {
            get { return _d; }
            set { _d = value; }
          }
          private readonly System.Collections.Generic.List<Game.NumList> _e = new System.Collections.Generic.List<Game.NumList>();
          [ProtoBuf.ProtoMember(3, Name=@"e", DataFormat = ProtoBuf.DataFormat.Default)]
          public System.Collections.Generic.List<Game.NumList> e {
            get { return _e; }
          }

        private ProtoBuf.IExtension extensionObject;
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
            /// <summary>
            /// Defend mixes scalars and a list. a0 and a2, at tags 1 and 3, are omitted at 0, and
            /// a1 at tag 2 holds Game.NumList sub-messages, each length-delimited.
            /// </summary>
            [System.Serializable, ProtoBuf.ProtoContract(Name=@"Defend")]
        public class Defend : ProtoBuf.IExtensible {
          public Defend() {}
          
            private int _a0 = default(int);
            [ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"a0", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
            [System.ComponentModel.DefaultValue(default(int))]
            public int a0 {
              get { return _a0; }
              set { _a0 = value; }
            }
            private readonly System.Collections.Generic.List<Game.NumList> _a1 = new System.Collections.Generic.List<Game.NumList>();
            [ProtoBuf.ProtoMember(2, Name=@"a1", DataFormat = ProtoBuf.DataFormat.Default)]
            public System.Collections.Generic.List<Game.NumList> a1 {
              get { return _a1; }
            }
            
            private int _a2 = default(int);
            [ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"a2", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
            [System.ComponentModel.DefaultValue(default(int))]
            public int a2 {
              get { return _a2; }
              set { _a2 = value; }
            }

          private ProtoBuf.IExtension extensionObject;
          ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        }
      
    }
      /// <summary>
      /// MasterEffect only wraps one repeated field of MasterEffectItem at tag 1. This gives u_new
      /// a single nullable value that can still hold many items.
      /// </summary>
      [System.Serializable, ProtoBuf.ProtoContract(Name=@"MasterEffect")]
    public class MasterEffect : ProtoBuf.IExtensible {
      public MasterEffect() {}
      
        private readonly System.Collections.Generic.List<game_card_skill.CardSkill.MasterEffectItem> _list = new System.Collections.Generic.List<game_card_skill.CardSkill.MasterEffectItem>();
        [ProtoBuf.ProtoMember(1, Name=@"list", DataFormat = ProtoBuf.DataFormat.Default)]
        public System.Collections.Generic.List<game_card_skill.CardSkill.MasterEffectItem> list {
          get { return _list; }
        }

      private ProtoBuf.IExtension extensionObject;
      ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
  
      /// <summary>
      /// Each item pairs an int id at tag 1 with a list of Game.NumList at tag 2. Duplicate ids
      /// across items are kept as separate entries, since nothing here merges them.
      /// </summary>
      [System.Serializable, ProtoBuf.ProtoContract(Name=@"MasterEffectItem")]
    public class MasterEffectItem : ProtoBuf.IExtensible {
      public MasterEffectItem() {}
      
        private int _id = default(int);
        [ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"id", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        [System.ComponentModel.DefaultValue(default(int))]
        public int id {
          get { return _id; }
          set { _id = value; }
        }
        private readonly System.Collections.Generic.List<Game.NumList> _list = new System.Collections.Generic.List<Game.NumList>();
        [ProtoBuf.ProtoMember(2, Name=@"list", DataFormat = ProtoBuf.DataFormat.Default)]
        public System.Collections.Generic.List<Game.NumList> list {
          get { return _list; }
        }

      private ProtoBuf.IExtension extensionObject;
      ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
  
  }
    }

	/// <summary>
	/// This third root contract is shallower than the others: a repeated CardAbilityNew at tag 1,
	/// each holding only an int list and an id.
	/// </summary>
	[System.Serializable, ProtoBuf.ProtoContract(Name=@"game_card_ability_new")]
	public class game_card_ability_new : ProtoBuf.IExtensible {
		public game_card_ability_new() {}

		/// <summary>
		/// Elements are length-delimited CardAbilityNew messages, appended in payload order; an
		/// empty list writes nothing.
		/// </summary>
		private readonly System.Collections.Generic.List<game_card_ability_new.CardAbilityNew> _list = new System.Collections.Generic.List<game_card_ability_new.CardAbilityNew>();
		[ProtoBuf.ProtoMember(1, Name=@"list", DataFormat = ProtoBuf.DataFormat.Default)]
		public System.Collections.Generic.List<game_card_ability_new.CardAbilityNew> list {
			get { return _list; }
		}

		private ProtoBuf.IExtension extensionObject;
		ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			{ return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		/// <summary>
		/// Here list comes first at tag 1 and id second at tag 2, the reverse of Card's layout,
		/// where id is tag 1.
		/// </summary>
		[System.Serializable, ProtoBuf.ProtoContract(Name=@"CardAbilityNew")]
		public class CardAbilityNew : ProtoBuf.IExtensible {
			public CardAbilityNew() {}

			/// <summary>
			/// This is an unpacked repeated int with tag 1, so each element costs a 0x08 key byte
			/// plus its varint: [1, 2] is 0x08 0x01 0x08 0x02.
			/// </summary>
			private readonly System.Collections.Generic.List<int> _list = new System.Collections.Generic.List<int>();
			[ProtoBuf.ProtoMember(1, Name=@"list", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
			public System.Collections.Generic.List<int> list {
				get { return _list; }
			}

			/// <summary>
			/// id at tag 2 is dropped on write when it is 0; otherwise it is written after the key
			/// byte (2 &lt;&lt; 3) | 0 = 0x10.
			/// </summary>
			private int _id = default(int);
			[ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"id", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
			[System.ComponentModel.DefaultValue(default(int))]
			public int id {
				get { return _id; }
				set { _id = value; }
			}


			/// <summary>
			/// Each entry has its own store for unrecognised tags, as in the other contracts, so
			/// unknown fields stay attached to the entry that carried them.
			/// </summary>
			private ProtoBuf.IExtension extensionObject;
			ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
				{ return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
		}

	}
}
