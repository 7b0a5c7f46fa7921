/*
 * Node of the layout tree: each RenderTree wraps one RenderContainer, links to its parent and
 * holds its children; the whole tree is passed to RenderUtil.UpdateUI.
 */
using System.Collections.Generic;

using UnityEngine;

namespace SymeRa.Xml2Prefab
{
    public class RenderTree
    {
        public RenderContainer m_node;
        public RenderTree m_parent;
        public List<RenderTree> m_child_list = new List<RenderTree>();

        /// <summary>
        /// Builds an indented dump of node names in which each child line gets the prefix twice,
        /// e.g. root A with child B gives "A\n    B\n".
        /// </summary>
        public string Print(string pre = "")
        {
            string debugString = pre + m_node.name + "\n";
            if (m_child_list != null)
            {
                foreach (RenderTree child in m_child_list)
                {
                    debugString += (pre + "  " + child.Print(pre + "  "));
                }
            }
            return debugString;
        }
    }
}
