using UnityEngine;
using System.Collections.Generic;				// must as it uses lists.
using DG.Tweening;
public class WidgetOffsetOrder : MonoBehaviour {
	/// <summary>
	/// extension starts from this depth
	/// </summary>
	public int offset;

	/// <summary>
	/// widgets need to offset 
	/// </summary>
	public UIWidget[] widgets = new UIWidget[0];

	/// <summary>
	/// Updates the offset.
	/// </summary>
	public void UpdateOffset() {
		int curDepth;
		// re-order depth for element layers
		for( int i=0, cnt=widgets.Length; i<cnt; i++ ) {
			// Depth follows array order: offset 10 with three widgets gives 10, 11 and 12.
			curDepth = offset + i;
			widgets[i].depth = curDepth;
		}
	}
}
