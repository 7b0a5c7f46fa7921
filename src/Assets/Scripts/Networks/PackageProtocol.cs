using System;
using System.IO;
using ProtoBuf;
using client_netio_protocol;

namespace Pomelo.DotNetClient
{
    // Frame: a 17-byte head, then the protobuf body. Head (big-endian): 0-3 total frame length including
    // the head, 4-7 service type, 8-11 seq, 12-16 zero. Body: one ClientRequest going out; coming in,
    // the ClientResponses, each as field 1 with a length prefix (a repeated field of one wrapper message).
    public static class PackageProtocol
    {
        public const int HEAD_LENGTH = 17;
        static bool s_prepared = false;

        public static void Init()
        {
            if (!s_prepared)
            {
                Serializer.PrepareSerializer<ClientRequest>();
                Serializer.PrepareSerializer<ClientResponse>();
                s_prepared = true;
            }
        }

        public static byte[] encode(Package pkg)
        {
            MemoryStream ms = new MemoryStream();
            ms.SetLength(HEAD_LENGTH);
            ms.Position = HEAD_LENGTH;
            Serializer.Serialize(ms, pkg.m_request);
            byte[] buffer = ms.ToArray();
            writeUInt(0, (uint)buffer.Length, buffer);
            writeUInt(4, (uint)pkg.m_request.service_type, buffer);
            writeUInt(8, pkg.m_request.seq, buffer);
            return buffer;
        }

        // buf may be longer than the frame: the frame's length comes from its head
        public static Package decode(byte[] buf)
        {
            Package pkg = new Package();
            try
            {
                int length = (int)readUInt(0, buf);
                using (MemoryStream ms = new MemoryStream(buf, HEAD_LENGTH, length - HEAD_LENGTH))
                {
                    pkg.m_response_list.AddRange(Serializer.DeserializeItems<ClientResponse>(ms, PrefixStyle.Base128, 1));
                }
                pkg.m_is_invalid_pkg = pkg.m_response_list.Count > 0;
            }
            catch (Exception e)
            {
                pkg.m_response_list.Clear();
                Debuger.LogError("[PackageProtocol] bad frame: " + e.Message);
            }
            return pkg;
        }

        public static uint readUInt(int offset, byte[] bytes)
        {
            return (uint)(bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3]);
        }

        public static void writeUInt(int offset, uint value, byte[] bytes)
        {
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }

        public static void writeBytes(int src_offset, int length, byte[] src, int dst_offset, byte[] dst)
        {
            Buffer.BlockCopy(src, src_offset, dst, dst_offset, length);
        }

        public static void writeBytes(int src_offset, int length, byte[] src, byte[] dst)
        {
            writeBytes(src_offset, length, src, 0, dst);
        }
    }
}
