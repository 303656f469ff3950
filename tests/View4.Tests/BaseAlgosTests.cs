using System.Collections.Generic;
using System.IO;
using IXRIRIO.BaseAlgos;
using Xunit;

namespace View4.Tests
{
	public class BaseAlgosTests
	{
		[Fact]
		public void shortestPathesTakeTheCheaperOfTwoRoutes()
		{
			// S-A-C costs 6, S-B-C costs 3: C is reached over both A and B.
			CEdgeWeightedGraph<string> graph = new CEdgeWeightedGraph<string>
			{
				new TWeightedEdge<string>("S", "A", 1),
				new TWeightedEdge<string>("S", "B", 2),
				new TWeightedEdge<string>("A", "C", 5),
				new TWeightedEdge<string>("B", "C", 1),
				new TWeightedEdge<string>("C", "D", 1),
			};

			Dictionary<string, IList<string>> pathes = CShortestPathes<string>.getShortestPathes(graph, "S");

			Assert.Equal(4, pathes.Count);
			Assert.Equal(new[] { "A" }, pathes["A"]);
			Assert.Equal(new[] { "B", "C" }, pathes["C"]);
			Assert.Equal(new[] { "B", "C", "D" }, pathes["D"]);
		}

		[Fact]
		public void directedGraphFollowsEdgesOneWayOnly()
		{
			CEdgeWeightedGraph<int> graph = new CEdgeWeightedGraph<int> { directed = true };
			graph.Add(new TWeightedEdge<int>(1, 2, 1));
			graph.Add(new TWeightedEdge<int>(3, 1, 1));

			Dictionary<int, IList<int>> pathes = CShortestPathes<int>.getShortestPathes(graph, 1);

			Assert.Equal(new[] { 2 }, pathes.Keys);
		}

		[Fact]
		public void hashedPriorityQueueDequeuesByPriorityAfterUpdates()
		{
			CHashedPriorityQueue<int, string> queue = new CHashedPriorityQueue<int, string>();
			foreach (KeyValuePair<int, string> kvp in new Dictionary<int, string> { { 5, "e" }, { 3, "c" }, { 8, "h" }, { 1, "a" }, { 7, "g" }, { 4, "d" } })
				queue.enqueue(kvp.Key, kvp.Value);
			queue.updatePriority("h", 2);
			queue.updatePriority("a", 6);

			List<string> order = new List<string>();
			while (queue.count > 0)
			{
				string strValue = queue.peek().Value;
				Assert.Equal(strValue, queue.dequeue().Value);
				Assert.False(queue.contains(strValue));
				order.Add(strValue);
			}

			Assert.Equal(new[] { "h", "c", "d", "e", "a", "g" }, order);
		}

		[Fact]
		public void relativePathClimbsOutOfTheMainDirectory()
		{
			char s = Path.DirectorySeparatorChar;
			string strMain = s + "a" + s + "b" + s + "c";

			Assert.Equal(".." + s + ".." + s + "x.txt", CRelativPathHelper.getRelativePath(strMain, s + "A" + s + "x.txt"));
			Assert.Equal("d" + s + "f.txt", CRelativPathHelper.getRelativePath(strMain, strMain + s + "d" + s + "f.txt"));
			Assert.Equal(s + "z" + s + "f.txt", CRelativPathHelper.getRelativePath(strMain, s + "z" + s + "f.txt"));
		}

		[Fact]
		public void relativeDistanceCountsFolderLevels()
		{
			char s = Path.DirectorySeparatorChar;

			Assert.Equal(2, CRelativPathHelper.getRelativeDistance(".." + s + ".." + s + "x.txt"));
			Assert.Equal(0, CRelativPathHelper.getRelativeDistance("." + s + "x.txt"));
			Assert.Equal(int.MaxValue, CRelativPathHelper.getRelativeDistance(Path.GetFullPath("x.txt")));
		}
	}
}
