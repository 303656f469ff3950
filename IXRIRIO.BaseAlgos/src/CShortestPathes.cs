/*
 * Computes, from one start node, the cheapest path to every reachable node of an edge-weighted
 * graph with Dijkstra's method. Each round settles the nearest queued node, then offers its
 * unsettled neighbours at distance so far plus edge weight, keeping only the shorter offer per
 * node. Each dequeued node is stored with the predecessor it was reached from, and the paths are
 * rebuilt afterwards by following those predecessors back to the start.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

namespace IXRIRIO.BaseAlgos
{
  public class CShortestPathes<TNodes>
  {
    public static Dictionary<TNodes, IList<TNodes>> getShortestPathes(CEdgeWeightedGraph<TNodes> a_graph, TNodes a_startNode)
    {
      Dictionary<TNodes, IList<TWeightedEdge<TNodes>>> dict = a_graph.generateConnectionDict();
      // Holds the nodes already settled; a settled node is never queued again.
      Dictionary<TNodes, TNodes> dictSettled = new Dictionary<TNodes, TNodes>(dict.Count);
      CHashedPriorityQueue<double, TWayPoint> queue = new CHashedPriorityQueue<double, TWayPoint>(dict.Count);
      // Maps each settled node except the start to its way point and final distance.
      Dictionary<TNodes, KeyValuePair<TWayPoint, double>> resultDict = new Dictionary<TNodes, KeyValuePair<TWayPoint, double>>(dict.Count);

      TNodes current = a_startNode;
      double fCurrentDist = 0.0;

      while (true)
      {
        dictSettled.Add(current, current);
        if (dict.ContainsKey(current))
        {
          foreach (TWeightedEdge<TNodes> edge in dict[current])
          {
            TNodes target = edge.nodeB;
            if (!dictSettled.ContainsKey(target))
            {
              double fNewDist = fCurrentDist + edge.weight;
              // TWayPoint hashes and compares by node only, so a target reached again from
              // another predecessor finds its queue entry and takes the new way when it is shorter.
              TWayPoint newWayPoint = new TWayPoint(target, current);
              if (queue.contains(newWayPoint))
              {
                if (queue.getPriority(newWayPoint) > fNewDist)
                {
                  queue.updatePriority(newWayPoint, fNewDist);
                }
              }
              else
              {
                queue.enqueue(new KeyValuePair<double, TWayPoint>(fNewDist, newWayPoint));
              }
            }
          }
        }
        // With nothing left queued every reachable node is settled; unreachable ones never enter
        // the result.
        if (queue.count == 0)
        {
          break;
        }
        else
        {
          KeyValuePair<double, TWayPoint> next = queue.dequeue();
          fCurrentDist = next.Key;
          current = next.Value.node;
          resultDict.Add(next.Value.node, new KeyValuePair<TWayPoint, double>(next.Value, fCurrentDist));
        }
      }

      Dictionary<TNodes, IList<TNodes>> resultDict2 = new Dictionary<TNodes, IList<TNodes>>(resultDict.Count);
      foreach (KeyValuePair<TNodes, KeyValuePair<TWayPoint, double>> kvp in resultDict)
      {
        TWayPoint wayPoint = kvp.Value.Key;
        List<TNodes> result = new List<TNodes>();
        resultDict2.Add(wayPoint.node, result);
        // Walks predecessors back, so each list omits the start node and ends with the target.
        // Example: with S-A 1, A-B 2 and S-B 5, B is first queued at 5 from S, then lowered to 3
        // from A, and its list becomes A, B.
        while (!wayPoint.fromNode.Equals(a_startNode))
        {
          result.Add(wayPoint.fromNode);
          wayPoint = resultDict[wayPoint.fromNode].Key;
        }
        result.Reverse();
        result.Add(kvp.Value.Key.node);
      }

      return resultDict2;
    }

    /// <summary>
    /// fromNode is the predecessor on the shortest way found when the entry was last queued or
    /// lowered.
    /// </summary>
    [DebuggerDisplay("{node} vonNode={fromNode}")]
    private struct TWayPoint
    {
      public TWayPoint(TNodes a_node, TNodes a_fromNode)
      {
        m_node = a_node;
        m_fromNode = a_fromNode;
      }
      public TNodes node { get { return m_node; } }
      public TNodes fromNode { get { return m_fromNode; } }
      public override int GetHashCode()
      {
        return m_node.GetHashCode();
      }
      public override bool Equals(object obj)
      {
        return obj is TWayPoint && m_node.Equals(((TWayPoint)obj).m_node);
      }
      private TNodes m_node;
      private TNodes m_fromNode;
    }
  }
}
