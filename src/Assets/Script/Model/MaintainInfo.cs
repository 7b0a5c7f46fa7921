// What the op_new_maintain table says: status (Const.MAINTAIN_*, 0 = none), the maintenance window, its text and the store url.
public class MaintainInfo
{
    public int m_status;
    public long m_begin_time;
    public long m_end_time;
    public string m_maintain_info = string.Empty;
    public string m_app_url = string.Empty;
}
