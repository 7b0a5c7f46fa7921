/*
 * Holds one HTTP request built from a NetReq (sequence number, URL, time-out) plus result fields,
 * with an empty data list ready to fill.
 */
using System.Collections.Generic;
using UnityEngine;

public class HttpPackage
{
	public int m_seq;
	public string m_url;
	public float m_time_out;

	//Result
	public int m_ret_code;
	public string m_error;
	public bool m_is_time_out = false;
	public float m_time_cost = 0;
	public List<NetReq.TableDataNode> m_data_list;

	public HttpPackage(NetReq param)
	{
		m_data_list = new List<NetReq.TableDataNode>();
		m_seq = param.m_seq_num;
		m_url = param.ToUrl();
		m_time_out = param.m_time_out;
	}
}
