/*
 * Keeps a min-heap of intervals over a one-dimensional location, ordered by an estimated lowest
 * distance inside each interval, so FindMinimum can choose where to sample next. Samples and
 * estimates live in flat arrays filled through two cursors, and heap entries hold only indices
 * into those arrays. Reset must be called before each search. Every BisectMin appends one sample
 * and two estimates, so the capacity limits how many bisections fit.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DORROVAN.MinimumDistance
  {
  /// <summary>
  /// A distance at one location; in an estimate, the distance is a guess at the lowest value inside
  /// an interval.
  /// </summary>
  public struct Sample
    {
    public double location;
    public double distance;

    public override string ToString ()
      {
      return String.Format ("{0}:{1}", location, distance);
      }
    }

  internal class IntervalHeap
    {
    internal struct Interval
      {
      /// <summary>
      /// s0 and s1 index the interval's end samples in _samples, and est_min indexes its estimate
      /// in _est_min.
      /// </summary>
      internal uint s0;
      internal uint s1;
      internal uint est_min;
      }

    internal struct Peek
      {
      internal Sample sample;
      /// <summary>
      /// The width of the interval the estimate belongs to; FindMinimum compares it with its
      /// stopping width.
      /// </summary>
      internal double interval_size;
      }

    private Sample[] _samples;
    private Sample[] _est_min;
    private Interval[] _heap;
    public uint Count;

    private uint _sample_cursor;
    private uint _est_cursor;

    internal IntervalHeap (uint capacity)
      {
      _heap = new Interval[capacity];
      _est_min = new Sample[capacity];
      _samples = new Sample[capacity];
      }

    internal void Reset (Sample s0, Sample s1)
      {
      Count = 0;
      _sample_cursor = 0;
      _est_cursor = 0;
      // The two end samples take slots 0 and 1 and form the single starting interval; older array
      // contents are overwritten as the cursors advance again.
      _samples[0] = s0;
      _samples[1] = s1;
      _sample_cursor = 2;
      Push (0, 1);
      }

    [MethodImpl (MethodImplOptions.AggressiveInlining)]
    internal double est_dist (uint idx)
      {
      return _est_min[_heap[idx].est_min].distance;
      }

    private static double alpha (double x, double e0, double e1)
      {
      // Gives the fraction of the way from e0 to e1, clamped to 0..1. Example: x 3, e0 2 and e1 6
      // give 0.25.
      return Math.Max (0.0, Math.Min ((x - e0) / (e1 - e0), 1.0));
      }

    private static double lerp (double a, double b, double t)
      {
      return (1.0 - t) * a + t * b;
      }

    private static Sample Estimate (Sample s0, Sample s1)
      {
      // e0 is where a line falling at slope 1 from s0 reaches zero, and e1 is where a line rising
      // at slope 1 back to s1 starts from zero. These two cones meet at location, and passerr is
      // their height there, which is a lower bound when the distance changes no faster than slope
      // 1.
      double e0 = s0.location + s0.distance;
      double e1 = s1.location - s1.distance;
      double location = 0.5 * (e0 + e1);
      double passerr = 0.5 * (e0 - e1);
      double truerr = lerp (s0.distance, s1.distance, alpha (location, s0.location, s1.location));
      // R weights the two guesses by interval width: wide intervals take the cone bound, and as
      // the width shrinks R approaches 1 and the linear interpolation truerr takes over. Example:
      // s0 (0,1) and s1 (4,1) give location 2, passerr -1, truerr 1 and R about e^-40, so err is
      // about -1.
      double R = Math.Exp (-10.0 * (s1.location - s0.location));
      double err = lerp (passerr, truerr, R);
      return new Sample () { location = location, distance = err };
      }

    internal Peek PeekMin ()
      {
      // Requires Count > 0; the root holds the smallest estimate.
      var c0 = _heap[0];
      double size = _samples[c0.s1].location - _samples[c0.s0].location;
      return new Peek () { sample = _est_min[c0.est_min], interval_size = size };
      }

    private void Push (uint s0, uint s1)
      {
      Interval next = new Interval ()
        {
        s0 = s0,
        s1 = s1,
        est_min = _est_cursor
        };
      Sample s = Estimate (_samples[s0], _samples[s1]);
      _est_min[_est_cursor++] = s;
      uint hole = Count;
      _heap[hole] = next;
      ++Count;
      // Sift up: the new entry rises only while its estimate is strictly below its parent's, so on
      // equal estimates the older entry stays on top.
      for (; hole != 0; )
        {
        uint parent = (hole - 1) / 2;
        if (s.distance >= est_dist (parent))
          break;
        // swap hole and parent
        _heap[hole] = _heap[parent];
        _heap[parent] = next;
        hole = parent;
        }
      }

    private uint min_child (uint parent)
      {
      uint c0 = 2 * parent + 1;
      uint c1 = c0 + 1;
      if (c1 < Count)
        {
        if (est_dist (c0) >= est_dist (c1))
          return c1;
        else
          return c0;
        }
      if (c0 < Count)
        return c0;
      // 0 serves as the no-child marker because the root is never a child.
      return 0;
      }

    private Interval Pop ()
      {
      Interval top = _heap[0];
      uint hole = 0;
      // The last entry fills the root, then sinks toward its smaller child until neither child is
      // lower.
      Interval pos = _heap[hole] = _heap[--Count];
      for (; ; )
        {
        var c = min_child (hole);
        if (c <= 0 || est_dist (c) >= est_dist (hole))
          break;
        // swap hole and min child
        _heap[hole] = _heap[c];
        _heap[c] = pos;
        hole = c;
        }
      return top;
      }

    internal void BisectMin (Sample midpoint, double min)
      {
      // Drops entries from the end of the array while their estimate exceeds the best distance
      // found. The root holds the smallest estimate, so it is dropped only when every entry is,
      // which leaves Count at 0.
      while (Count > 0 && min < est_dist (Count - 1))
        --Count;
      if (Count > 0)
        {
        uint x = _sample_cursor;
        _samples[_sample_cursor++] = midpoint;
        // The popped root is the interval PeekMin reported, so the midpoint splits it into two
        // halves, each with a fresh estimate.
        var interval = Pop ();
        Push (interval.s0, x);
        Push (x, interval.s1);
        }
      }
    }
  }
