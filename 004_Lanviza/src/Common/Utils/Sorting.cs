/*
 * Orders graph nodes 0..count-1 by depth-first search so that each node comes before the nodes
 * reachable from it. connected must return each node's successors as indices below count.
 */
using System.Collections.Generic;

namespace Lanviza.Common.Utils
{
    public static class Sorting
    {
        private static void Expand(int index, bool[] visited, Stack<int> stack, System.Func<int, IEnumerable<int>> connected)
        {
            visited[index] = true;
            foreach (var nextIndex in connected(index))
            {
                if (!visited[nextIndex])
                    Expand(nextIndex, visited, stack, connected);
            }
            
            // A node is pushed only after all its successors, so the stack yields it first. For
            // edges 0→1→2 the pushes are 2, 1, 0, and enumeration gives 0, 1, 2.
            stack.Push(index);
        }

        public static IEnumerable<int> Topological(int count, System.Func<int, IEnumerable<int>> connected)
        {
            var stack = new Stack<int>();
            var visited = new bool[count];

            for (int i = 0; i < count; i++)
            {
                if (!visited[i])
                    Expand(i, visited, stack, connected);
            }

            return stack;
        }
    }
}
