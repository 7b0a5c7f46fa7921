/*
 * protobuf-net contract classes for the three documentation tables. Each table type wraps one
 * repeated field, tag 1, of row messages, and each row carries id, name and desc at tags 1, 2 and
 * 3. DocmData deserializes Database bytes into these types and indexes rows by id. Every type
 * implements IExtensible, so fields not declared here are kept in an extension object during
 * deserialization instead of being dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace doc_main
{
    /// <summary>
    /// Name sets the message name in the contract; the binary encoding itself uses the numeric
    /// tags.
    /// </summary>
    [ProtoContract(Name=@"doc_card")]
    [Serializable]
    public class doc_card : IExtensible
    {
      /// <summary>
      /// Store for unknown fields, created on demand and handed out through GetExtensionObject.
      /// </summary>
      private IExtension extensionObject;
      /// <summary>
      /// The list is readonly and has no setter, so protobuf-net fills this existing instance when
      /// deserializing. A freshly built table starts with an empty list, not null.
      /// </summary>
      private readonly System.Collections.Generic.List<CommonStruct> _list = new System.Collections.Generic.List<CommonStruct>();
      [ProtoMember(1, Name=@"list", DataFormat = DataFormat.Default)]
      public System.Collections.Generic.List<CommonStruct> list
      {
        get { return _list; }
      }

      /// <summary>
      /// With createIfMissing false this can return null when no unknown fields were read; with
      /// true it creates the extension object on demand.
      /// </summary>
      IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      {
        return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
      }

        /// <summary>
        /// Nested row type. doc_card_skill declares its own CommonStruct with the same layout, and
        /// the two are distinct types.
        /// </summary>
        [ProtoContract(Name=@"CommonStruct")]
        [Serializable]
        public class CommonStruct : IExtensible
        {
          private IExtension extensionObject;
          private int _id;
          /// <summary>
          /// TwosComplement encodes id as a plain varint. DefaultValue(0) lets protobuf-net omit
          /// the field when id is 0, and a row read without it keeps id 0.
          /// </summary>
          [ProtoMember(1, IsRequired = false, Name=@"id", DataFormat = DataFormat.TwosComplement)]
          [DefaultValue(default(int))]
          public int id
          {
            get { return _id; }
            set { _id = value; }
          }
          /// <summary>
          /// Starts empty rather than null, so a row missing this field on the wire still gives a
          /// non-null name; desc below works the same way.
          /// </summary>
          private string _name = string.Empty;
          [ProtoMember(2, IsRequired = false, Name=@"name", DataFormat = DataFormat.Default)]
          [DefaultValue("")]
          public string name
          {
            get { return _name; }
            set { _name = value; }
          }
          private string _desc = string.Empty;
          [ProtoMember(3, IsRequired = false, Name=@"desc", DataFormat = DataFormat.Default)]
          [DefaultValue("")]
          public string desc
          {
            get { return _desc; }
            set { _desc = value; }
          }

          IExtension IExtensible.GetExtensionObject(bool createIfMissing)
          {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
          }
        }
    }

    /// <summary>
    /// Same shape as doc_card; DocmData builds the card skill index from its list.
    /// </summary>
    [ProtoContract(Name=@"doc_card_skill")]
    [Serializable]
    public class doc_card_skill : IExtensible
    {
      private IExtension extensionObject;
      private readonly System.Collections.Generic.List<CommonStruct> _list = new System.Collections.Generic.List<CommonStruct>();
      [ProtoMember(1, Name=@"list", DataFormat = DataFormat.Default)]
      public System.Collections.Generic.List<CommonStruct> list
      {
        get { return _list; }
      }

      IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      {
        return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
      }

        [ProtoContract(Name=@"CommonStruct")]
        [Serializable]
        public class CommonStruct : IExtensible
        {
          private IExtension extensionObject;
          private int _id;
          [ProtoMember(1, IsRequired = false, Name=@"id", DataFormat = DataFormat.TwosComplement)]
          [DefaultValue(default(int))]
          public int id
          {
            get { return _id; }
            set { _id = value; }
          }
          private string _name = string.Empty;
          [ProtoMember(2, IsRequired = false, Name=@"name", DataFormat = DataFormat.Default)]
          [DefaultValue("")]
          public string name
          {
            get { return _name; }
            set { _name = value; }
          }
          private string _desc = string.Empty;
          [ProtoMember(3, IsRequired = false, Name=@"desc", DataFormat = DataFormat.Default)]
          [DefaultValue("")]
          public string desc
          {
            get { return _desc; }
            set { _desc = value; }
          }

          IExtension IExtensible.GetExtensionObject(bool createIfMissing)
          {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
          }
        }
    }

    /// <summary>
    /// Rows here are NameDescStruct; GetSkillEffectNameById reads only their name.
    /// </summary>
    [ProtoContract(Name=@"doc_skill_effect")]
    [Serializable]
    public class doc_skill_effect : IExtensible
    {
      private IExtension extensionObject;
      private readonly System.Collections.Generic.List<NameDescStruct> _list = new System.Collections.Generic.List<NameDescStruct>();
      [ProtoMember(1, Name=@"list", DataFormat = DataFormat.Default)]
      public System.Collections.Generic.List<NameDescStruct> list
      {
        get { return _list; }
      }

      IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      {
        return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
      }

        /// <summary>
        /// Same id, name and desc tags as CommonStruct above, under a different message name.
        /// </summary>
        [ProtoContract(Name=@"NameDescStruct")]
        [Serializable]
        public class NameDescStruct : IExtensible
        {
          private IExtension extensionObject;
          private int _id;
          [ProtoMember(1, IsRequired = false, Name=@"id", DataFormat = DataFormat.TwosComplement)]
          [DefaultValue(default(int))]
          public int id
          {
            get { return _id; }
            set { _id = value; }
          }
          private string _name = string.Empty;
          [ProtoMember(2, IsRequired = false, Name=@"name", DataFormat = DataFormat.Default)]
          [DefaultValue("")]
          public string name
          {
            get { return _name; }
            set { _name = value; }
          }
          private string _desc = string.Empty;
          [ProtoMember(3, IsRequired = false, Name=@"desc", DataFormat = DataFormat.Default)]
          [DefaultValue("")]
          public string desc
          {
            get { return _desc; }
            set { _desc = value; }
          }

          IExtension IExtensible.GetExtensionObject(bool createIfMissing)
          {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
          }
        }
    }
}
