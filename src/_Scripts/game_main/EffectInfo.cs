/*
 * Describes one visual effect as a protobuf-net message: an int id, two strings, six 32-bit floats
 * and two flags, each on a fixed wire tag from 1 to 11. The properties only wrap backing fields,
 * so reading a message just fills those fields. op_skill_show uses this type for every effect it
 * carries, so changing a tag or a data format here changes all of those messages too.
 */
using ProtoBuf;
using System;
using System.ComponentModel;

namespace game_main
{
    [Serializable, ProtoContract(Name = @"EffectInfo")]
    public class EffectInfo : IExtensible
    {
        private int _id;
        /// <summary>
        /// Two's-complement varint encoding means an id of 5 takes one byte after its tag, while a
        /// negative id such as -1 takes ten bytes. With a DefaultValue of 0, an id of 0 is not
        /// written, and a reader keeps the initial 0.
        /// </summary>
        [ProtoMember(1, IsRequired = false, Name = @"id", DataFormat = DataFormat.TwosComplement), DefaultValue((int)0)]
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Starts as an empty string rather than null, so a name that was never sent reads back as
        /// empty instead of null.
        /// </summary>
        private string _name = "";
        [ProtoMember(2, IsRequired = false, Name = @"name", DataFormat = DataFormat.Default), DefaultValue("")]
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        private float _duration;
        /// <summary>
        /// FixedSize writes every float as four raw bytes, whatever its value. A value of 0 equals
        /// the default and is not written, so a reader cannot tell an explicit zero duration from a
        /// missing one.
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = @"duration", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
        public float duration
        {
            get { return _duration; }
            set { _duration = value; }
        }
        private float _round_end_time;
        [ProtoMember(4, IsRequired = false, Name = @"round_end_time", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
        public float round_end_time
        {
            get { return _round_end_time; }
            set { _round_end_time = value; }
        }
        private float _feature_camera_round_end_time;
        [ProtoMember(5, IsRequired = false, Name = @"feature_camera_round_end_time", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
        public float feature_camera_round_end_time
        {
            get { return _feature_camera_round_end_time; }
            set { _feature_camera_round_end_time = value; }
        }
        private string _mount_point_name = "";
        [ProtoMember(6, IsRequired = false, Name = @"mount_point_name", DataFormat = DataFormat.Default), DefaultValue("")]
        public string mount_point_name
        {
            get { return _mount_point_name; }
            set { _mount_point_name = value; }
        }
        private bool _follow;
        [ProtoMember(7, IsRequired = false, Name = @"follow", DataFormat = DataFormat.Default), DefaultValue(false)]
        public bool follow
        {
            get { return _follow; }
            set { _follow = value; }
        }
        private float _follow_time;
        [ProtoMember(8, IsRequired = false, Name = @"follow_time", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
        public float follow_time
        {
            get { return _follow_time; }
            set { _follow_time = value; }
        }
        private bool _use_card_attack_orientation;
        [ProtoMember(9, IsRequired = false, Name = @"use_card_attack_orientation", DataFormat = DataFormat.Default), DefaultValue(false)]
        public bool use_card_attack_orientation
        {
            get { return _use_card_attack_orientation; }
            set { _use_card_attack_orientation = value; }
        }
        private float _time_scale_in_feature_camera;
        [ProtoMember(10, IsRequired = false, Name = @"time_scale_in_feature_camera", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
        public float time_scale_in_feature_camera
        {
            get { return _time_scale_in_feature_camera; }
            set { _time_scale_in_feature_camera = value; }
        }
        private float _original_length;
        [ProtoMember(11, IsRequired = false, Name = @"original_length", DataFormat = DataFormat.FixedSize), DefaultValue(default(float))]
        public float original_length
        {
            get { return _original_length; }
            set { _original_length = value; }
        }
        /// <summary>
        /// Holds fields whose tags this class does not declare, so they survive a read-then-write
        /// round trip. The library creates it only when it asks with createIfMissing true.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
