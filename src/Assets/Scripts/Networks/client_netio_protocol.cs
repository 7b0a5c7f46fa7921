using System.Collections.Generic;
using ProtoBuf;

// The socket messages between client and game server (protobuf-net contracts, members the code uses)
namespace client_netio_protocol
{
    [ProtoContract]
    public class ClientRequest
    {
        [ProtoMember(1)] public int service_type;
        [ProtoMember(2)] public uint seq;
        [ProtoMember(3)] public long uid;
        [ProtoMember(4)] public int sid;
        [ProtoMember(5)] public int aid;
        [ProtoMember(6)] public string req_url;
    }

    [ProtoContract]
    public class ClientResponse
    {
        [ProtoMember(1)] public int service_type;
        [ProtoMember(2)] public int ret_code;
        [ProtoMember(3)] public int fresh_code;
        [ProtoMember(4)] public uint seq;
        [ProtoMember(5)] public long game_time;  // unix seconds
        [ProtoMember(6)] public long cost_time;
        [ProtoMember(7)] public long uid;
        [ProtoMember(8)] public int sid;
        [ProtoMember(9)] public List<TableDomData> table_dom_data = new List<TableDomData>();
    }

    [ProtoContract]
    public class TableDomData
    {
        [ProtoMember(1)] public string table_name;
        [ProtoMember(2)] public int updt_type;
        [ProtoMember(3)] public byte[] dom_data;
    }
}

// Protocol namespaces that NetReq.cs and NetHttpProtocol.cs name in a using; nothing in them is used
namespace com.garlerio.game.protocol { }
namespace com.zenvalor.protocol { }
