/*
 * Builds the message tree for a skill presentation as protobuf-net contracts: op_skill_show holds
 * an ordered list of SkillShow entries. Each SkillShow bundles an optional movement, a bullet
 * sequence, a damage sequence, three EffectInfo slots, sound and camera names, two delays, a flag
 * and a string id. Each bullet or damage payload is wrapped in a step that adds its own
 * interval_time. The classes only store data, and each level has its own extension object, so
 * unknown fields are kept at whatever depth they appear.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace game_main
{
    [Serializable, ProtoContract(Name = @"op_skill_show")]
    public class op_skill_show : IExtensible
    {
        /// <summary>
        /// Readonly with no setter, so the serializer adds decoded entries to this same list.
        /// Merging into an instance that already has entries appends to them rather than replacing
        /// them. The list is never null, and an empty list writes nothing for tag 1.
        /// </summary>
        private readonly List<SkillShow> _list = new List<SkillShow>();
        [ProtoMember(1, Name = @"list", DataFormat = DataFormat.Default)]
        public List<SkillShow> list
        {
            get { return _list; }
        }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

        /// <summary>
        /// While they are null, the message-typed members below (move and the three EffectInfo
        /// slots) are left out of the output, and a reader leaves a missing one null.
        /// </summary>
        [Serializable, ProtoContract(Name = @"SkillShow")]
        public class SkillShow : IExtensible
        {
            private MoveInfo _move;
            /// <summary>
            /// Null means the entry has no movement section, so callers must check it before
            /// reading move_dest or the other movement values.
            /// </summary>
            [ProtoMember(1, IsRequired = false, Name = @"move", DataFormat = DataFormat.Default), DefaultValue(null)]
            public MoveInfo move
            {
                get { return _move; }
                set { _move = value; }
            }
            /// <summary>
            /// Entries are written and read back in list order, and each carries its own
            /// interval_time. The order of this list therefore matters, and it is independent of
            /// damage_sequence.
            /// </summary>
            private readonly List<ShootBulletInfo> _bullet_sequence = new List<ShootBulletInfo>();
            [ProtoMember(2, Name = @"bullet_sequence", DataFormat = DataFormat.Default)]
            public List<ShootBulletInfo> bullet_sequence
            {
                get { return _bullet_sequence; }
            }
            /// <summary>
            /// move_effect (tag 3), attack_effect (tag 4) and cast_effect (tag 13) are separate
            /// slots of the shared EffectInfo type, and any of them may be null on its own.
            /// </summary>
            private EffectInfo _move_effect;
            [ProtoMember(3, IsRequired = false, Name = @"move_effect", DataFormat = DataFormat.Default), DefaultValue(null)]
            public EffectInfo move_effect
            {
                get { return _move_effect; }
                set { _move_effect = value; }
            }
            private EffectInfo _attack_effect;
            [ProtoMember(4, IsRequired = false, Name = @"attack_effect", DataFormat = DataFormat.Default), DefaultValue(null)]
            public EffectInfo attack_effect
            {
                get { return _attack_effect; }
                set { _attack_effect = value; }
            }
            private readonly List<PlayAttackEffectInfo> _damage_sequence = new List<PlayAttackEffectInfo>();
            [ProtoMember(5, Name = @"damage_sequence", DataFormat = DataFormat.Default)]
            public List<PlayAttackEffectInfo> damage_sequence
            {
                get { return _damage_sequence; }
            }
            private string _cast_sound_effect = "";
            [ProtoMember(6, IsRequired = false, Name = @"cast_sound_effect", DataFormat = DataFormat.Default), DefaultValue("")]
            public string cast_sound_effect
            {
                get { return _cast_sound_effect; }
                set { _cast_sound_effect = value; }
            }
            /// <summary>
            /// feature_camera and feature_camera_time are separate fields: nothing here requires
            /// one to be present when the other is.
            /// </summary>
            private string _feature_camera = "";
            [ProtoMember(7, IsRequired = false, Name = @"feature_camera", DataFormat = DataFormat.Default), DefaultValue("")]
            public string feature_camera
            {
                get { return _feature_camera; }
                set { _feature_camera = value; }
            }
            private readonly List<float> _feature_camera_time = new List<float>();
            /// <summary>
            /// This list is not marked packed, so each time is written as its own element: one key
            /// byte plus four float bytes. Three times therefore cost 15 bytes, and a reader
            /// appends them in the order they arrive.
            /// </summary>
            [ProtoMember(8, Name = @"feature_camera_time", DataFormat = DataFormat.FixedSize)]
            public List<float> feature_camera_time
            {
                get { return _feature_camera_time; }
            }
            private float _close_action_complete_delay;
            /// <summary>
            /// Both delays default to 0, and a zero delay is not sent, so readers see the same 0
            /// whether it was set or left out.
            /// </summary>
            [ProtoMember(9, IsRequired = false, Name = @"close_action_complete_delay", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
            public float close_action_complete_delay
            {
                get { return _close_action_complete_delay; }
                set { _close_action_complete_delay = value; }
            }
            private float _before_play_skill_delay;
            [ProtoMember(10, IsRequired = false, Name = @"before_play_skill_delay", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
            public float before_play_skill_delay
            {
                get { return _before_play_skill_delay; }
                set { _before_play_skill_delay = value; }
            }
            private bool _is_focus;
            [ProtoMember(11, IsRequired = false, Name = @"is_focus", DataFormat = DataFormat.Default), DefaultValue(false)]
            public bool is_focus
            {
                get { return _is_focus; }
                set { _is_focus = value; }
            }
            /// <summary>
            /// This id is a string defaulting to empty, unlike the int ids of EffectInfo, Bullet
            /// and AttackEffectInfo.
            /// </summary>
            private string _id = "";
            [ProtoMember(12, IsRequired = false, Name = @"id", DataFormat = DataFormat.Default), DefaultValue("")]
            public string id
            {
                get { return _id; }
                set { _id = value; }
            }
            /// <summary>
            /// Tags in this class run 1 to 13. A new member must take an unused tag, because
            /// reusing one would make stored data decode into the wrong field.
            /// </summary>
            private EffectInfo _cast_effect;
            [ProtoMember(13, IsRequired = false, Name = @"cast_effect", DataFormat = DataFormat.Default), DefaultValue(null)]
            public EffectInfo cast_effect
            {
                get { return _cast_effect; }
                set { _cast_effect = value; }
            }
            /// <summary>
            /// Extension storage for each entry, kept apart from the list-level storage in
            /// op_skill_show.
            /// </summary>
            private IExtension extensionObject;
            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

            [Serializable, ProtoContract(Name = @"MoveInfo")]
            public class MoveInfo : IExtensible
            {
                /// <summary>
                /// A plain int with default 0: a sent 0 and a missing value both read back as 0.
                /// Negative values are legal but cost ten bytes on the wire.
                /// </summary>
                private int _move_dest;
                [ProtoMember(1, IsRequired = false, Name = @"move_dest", DataFormat = DataFormat.TwosComplement), DefaultValue((int)0)]
                public int move_dest
                {
                    get { return _move_dest; }
                    set { _move_dest = value; }
                }
                /// <summary>
                /// A 32-bit float; a value of 0 is not written, for the same reason as the other
                /// float members.
                /// </summary>
                private float _distance_from_dest;
                [ProtoMember(2, IsRequired = false, Name = @"distance_from_dest", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
                public float distance_from_dest
                {
                    get { return _distance_from_dest; }
                    set { _distance_from_dest = value; }
                }
                private int _move_curve;
                [ProtoMember(3, IsRequired = false, Name = @"move_curve", DataFormat = DataFormat.TwosComplement), DefaultValue((int)0)]
                public int move_curve
                {
                    get { return _move_curve; }
                    set { _move_curve = value; }
                }
                private IExtension extensionObject;
                IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
            }

            /// <summary>
            /// One step of bullet_sequence: a float interval_time paired with an optional Bullet. A
            /// step whose bullet is null still carries its interval.
            /// </summary>
            [Serializable, ProtoContract(Name = @"ShootBulletInfo")]
            public class ShootBulletInfo : IExtensible
            {
                private float _interval_time;
                [ProtoMember(1, IsRequired = false, Name = @"interval_time", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
                public float interval_time
                {
                    get { return _interval_time; }
                    set { _interval_time = value; }
                }
                private Bullet _bullet;
                [ProtoMember(2, IsRequired = false, Name = @"bullet", DataFormat = DataFormat.Default), DefaultValue(null)]
                public Bullet bullet
                {
                    get { return _bullet; }
                    set { _bullet = value; }
                }
                private IExtension extensionObject;
                IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

                /// <summary>
                /// Reuses EffectInfo for its effect. is_return and return_time are independent
                /// fields, so a return_time can be present while is_return is false.
                /// </summary>
                [Serializable, ProtoContract(Name = @"Bullet")]
                public class Bullet : IExtensible
                {
                    private int _id;
                    [ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = DataFormat.TwosComplement), DefaultValue((int)0)]
                    public int id
                    {
                        get { return _id; }
                        set { _id = value; }
                    }
                    private EffectInfo _effect;
                    [ProtoMember(2, IsRequired = false, Name = @"effect", DataFormat = DataFormat.Default), DefaultValue(null)]
                    public EffectInfo effect
                    {
                        get { return _effect; }
                        set { _effect = value; }
                    }
                    private int _move_dest;
                    [ProtoMember(3, IsRequired = false, Name = @"move_dest", DataFormat = DataFormat.TwosComplement), DefaultValue((int)0)]
                    public int move_dest
                    {
                        get { return _move_dest; }
                        set { _move_dest = value; }
                    }
                    private bool _is_return;
                    [ProtoMember(4, IsRequired = false, Name = @"is_return", DataFormat = DataFormat.Default), DefaultValue(false)]
                    public bool is_return
                    {
                        get { return _is_return; }
                        set { _is_return = value; }
                    }
                    private float _return_time;
                    [ProtoMember(5, IsRequired = false, Name = @"return_time", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
                    public float return_time
                    {
                        get { return _return_time; }
                        set { _return_time = value; }
                    }
                    private IExtension extensionObject;
                    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                    { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
                }
            }
            /// <summary>
            /// One step of damage_sequence, shaped like ShootBulletInfo: an interval_time plus an
            /// optional AttackEffectInfo under tag 2.
            /// </summary>
            [Serializable, ProtoContract(Name = @"PlayAttackEffectInfo")]
            public class PlayAttackEffectInfo : IExtensible
            {
                private float _interval_time;
                [ProtoMember(1, IsRequired = false, Name = @"interval_time", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
                public float interval_time
                {
                    get { return _interval_time; }
                    set { _interval_time = value; }
                }
                private AttackEffectInfo _damage;
                [ProtoMember(2, IsRequired = false, Name = @"damage", DataFormat = DataFormat.Default), DefaultValue(null)]
                public AttackEffectInfo damage
                {
                    get { return _damage; }
                    set { _damage = value; }
                }
                private IExtension extensionObject;
                IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

                [Serializable, ProtoContract(Name = @"AttackEffectInfo")]
                public class AttackEffectInfo : IExtensible
                {
                    private int _id;
                    [ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = DataFormat.TwosComplement), DefaultValue((int)0)]
                    public int id
                    {
                        get { return _id; }
                        set { _id = value; }
                    }
                    /// <summary>
                    /// Another fixed-size float; like every float here, 0 is indistinguishable from
                    /// absent.
                    /// </summary>
                    private float _aoe_time_interval;
                    [ProtoMember(2, IsRequired = false, Name = @"aoe_time_interval", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
                    public float aoe_time_interval
                    {
                        get { return _aoe_time_interval; }
                        set { _aoe_time_interval = value; }
                    }
                    private EffectInfo _effect;
                    [ProtoMember(3, IsRequired = false, Name = @"effect", DataFormat = DataFormat.Default), DefaultValue(null)]
                    public EffectInfo effect
                    {
                        get { return _effect; }
                        set { _effect = value; }
                    }
                    /// <summary>
                    /// Int with default 0, encoded as a two's-complement varint like the other int
                    /// codes in this file.
                    /// </summary>
                    private int _target;
                    [ProtoMember(4, IsRequired = false, Name = @"target", DataFormat = DataFormat.TwosComplement), DefaultValue((int)0)]
                    public int target
                    {
                        get { return _target; }
                        set { _target = value; }
                    }
                    /// <summary>
                    /// A repeated float list inside each damage step. Like feature_camera_time it
                    /// starts empty, is filled by appending, and may hold any number of values,
                    /// including none.
                    /// </summary>
                    private readonly List<float> _damage_interval = new List<float>();
                    [ProtoMember(5, Name = @"damage_interval", DataFormat = DataFormat.FixedSize)]
                    public List<float> damage_interval
                    {
                        get { return _damage_interval; }
                    }
                    /// <summary>
                    /// Extension storage at the deepest level of the tree, so unknown fields inside
                    /// a damage payload are kept too.
                    /// </summary>
                    private IExtension extensionObject;
                    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                    { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
                }
            }
        }
    }
}
