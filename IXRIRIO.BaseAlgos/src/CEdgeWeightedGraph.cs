/*
 * Keeps a graph as a plain list of weighted edges and builds from it, on request, an adjacency map
 * from each node to the edges that leave it. In that map every edge is turned so that its nodeA is
 * the key, which is why an undirected graph stores each edge twice, once as given and once
 * reversed.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace IXRIRIO.BaseAlgos
{
  [DebuggerDisplay("Von={nodeA} Nach={nodeB}  Gewicht={weight}")]
  public struct TWeightedEdge<TNodes>
  {
    public TWeightedEdge(TNodes a_nodeA, TNodes a_nodeB, double a_fWeight)
    {
      m_nodeA = a_nodeA;
      m_nodeB = a_nodeB;
      m_fWeight = a_fWeight;
    }

    public TNodes nodeA
    {
      get
      {
        return m_nodeA;
      }
    }
    public TNodes nodeB
    {
      get
      {
        return m_nodeB;
      }
    }
    public double weight
    {
      get
      {
        return m_fWeight;
      }
    }

    internal TWeightedEdge<TNodes> reverse()
    {
      return new TWeightedEdge<TNodes>(nodeB, nodeA, weight);
    }

    private TNodes m_nodeA;
    private TNodes m_nodeB;
    private double m_fWeight;
  }

  public class CEdgeWeightedGraph<TNodes> : List<TWeightedEdge<TNodes>>
  {
    public bool directed { get; set; }
    /// <summary>
    /// Nodes that occur only as nodeB of a directed graph get no key, and duplicate edges are kept
    /// as separate entries.
    /// </summary>
    public Dictionary<TNodes, IList<TWeightedEdge<TNodes>>> generateConnectionDict()
    {
      Dictionary<TNodes, IList<TWeightedEdge<TNodes>>> dict = new Dictionary<TNodes, IList<TWeightedEdge<TNodes>>>(this.Count);
      foreach (TWeightedEdge<TNodes> edge in this)
      {
        if (!dict.ContainsKey(edge.nodeA))
        {
          dict.Add(edge.nodeA, new List<TWeightedEdge<TNodes>>());
        }
        dict[edge.nodeA].Add(edge);
        if (!this.directed)
        {
          if (!dict.ContainsKey(edge.nodeB))
          {
            dict.Add(edge.nodeB, new List<TWeightedEdge<TNodes>>());
          }
          dict[edge.nodeB].Add(edge.reverse());
        }
      }
      return dict;
    }
  }
}
