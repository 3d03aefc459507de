/*
 * Searches locations from 0 to max_length for the smallest value of a distance function. Each step
 * samples where the interval heap estimates the lowest distance and splits that interval. Heaps
 * are pooled across calls under a lock, and the distance in the result is never above 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using static DORROVAN.MinimumDistance.Constants;

namespace DORROVAN.MinimumDistance
  {
  internal static class Constants
    {
    internal const uint MAX_ITERATIONS = 4096;
    internal const uint MAX_REPEATED_SAMPLE_COUNT = 16;
    internal const double INTERVAL_FILTER_FACTOR = 10;
    }

  public static class FindMinimum
    {
    static Stack<IntervalHeap> _pool = new Stack<IntervalHeap> ();

    private static IntervalHeap TempHeap ()
      {
      // The capacity covers the two end samples plus two estimates per iteration.
      lock (_pool)
        return _pool.Count > 0 ? _pool.Pop () : new IntervalHeap (MAX_ITERATIONS * 2 + 2);
      }

    private static void PoolHeap (IntervalHeap heap)
      {
      lock (_pool)
        _pool.Push (heap);
      }

    public delegate double DistanceFunction (double location);

    public static Sample Find (double max_length, double max_err, DistanceFunction distance_func)
      {
      IntervalHeap heap = TempHeap ();
      Sample s0, s1;
      s0.location = 0;
      s0.distance = distance_func (0);
      s1.location = max_length;
      s1.distance = distance_func (max_length);
      heap.Reset (s0, s1);

      Sample result = s0.distance < s1.distance ? s0 : s1;
      // Capping the distance at 0 means only negative samples can replace the result.
      result.distance = Math.Min (0, result.distance);

      uint iter = MAX_ITERATIONS;
      uint repeated = 0;
      while (heap.Count > 0)
        {
        if (iter-- == 0)
          throw new DORROVANException (String.Format ("Minimum distance failed to converge in {0} iterations", MAX_ITERATIONS));

        var peek = heap.PeekMin ();
        // Stops once the most promising interval is narrower than max_err.
        if (peek.interval_size < max_err)
          break;

        Sample midpoint;
        midpoint.location = peek.sample.location;
        midpoint.distance = distance_func (peek.sample.location);
        if (midpoint.distance < result.distance)
          {
          result = midpoint;
          repeated = 0;
          }
        else if (midpoint.distance == result.distance)
          {
          // Ends at the 16th sample equal to the best since the last improvement.
          if (++repeated == MAX_REPEATED_SAMPLE_COUNT)
            break;
          }
        heap.BisectMin (midpoint, result.distance);
        }
      PoolHeap (heap);
      return result;
      }
    }
  }
