using System.Collections.Generic;
using client_netio_protocol;

namespace Pomelo.DotNetClient
{
    // One socket message: the request going out, or the responses of one frame coming in
    public class Package
    {
        public ClientRequest m_request;
        public List<ClientResponse> m_response_list = new List<ClientResponse>();
        public bool m_is_invalid_pkg = false;  // true when the frame decoded into at least one response

        public Package()
        {
        }

        public Package(NetReq req)
        {
            m_request = new ClientRequest();
            m_request.service_type = req.m_service_type;
            m_request.seq = (uint)req.m_seq_num;
            m_request.uid = BinDatabase.UserId;
            m_request.sid = req.m_sid == -1 ? BinDatabase.ServerId : req.m_sid;
            m_request.aid = req.m_aid;
            m_request.req_url = req.ToUrl();
        }
    }
}
