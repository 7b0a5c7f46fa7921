/*
 * Holds an ImgDepthType for its GameObject, BgIcon by default, through a public field and a
 * matching property.
 */
using UnityEngine;
using SymeRa.Xml2Prefab;

public class LYImgDepth : MonoBehaviour {
	public ImgDepthType m_depthType = ImgDepthType.BgIcon;
	public ImgDepthType depthType {
		get {
			return m_depthType;
		}
		set {
			if (m_depthType != value) {
				m_depthType = value;
			}
		}
	}
}
