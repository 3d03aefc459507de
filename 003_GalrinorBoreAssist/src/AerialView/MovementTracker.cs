/*
 * Adds up how far the pointer travels during one gesture and compares the total with the
 * configured tap, drag and obstacle-rotation thresholds. TrackMovement starts a gesture and resets
 * the total; IncrementMouseMovement adds to it.
 */
using Galrinor.BoreAssist.AerialView.Models;
using System;

namespace Galrinor.BoreAssist.AerialView
{
    public class MovementTracker
    {
        private double _mouseDragDistance;
        private AerialTouchThresholds _thresholds;
        private Point2D _previousMousePosition = new Point2D();
        private Point2D _startPoint = new Point2D();
        public Point2D StartPoint
        {
            get
            {
                return _startPoint;
            }
        }
        public MovementTracker(AerialTouchThresholds thresholds)
        {
            _thresholds = thresholds;
        }
        public void TrackMovement(Point2D startPoint)
        {
            _previousMousePosition = startPoint;
            _startPoint = startPoint;
            _mouseDragDistance = 0;
        }
        public void IncrementMouseMovement(Point2D currentPosition)
        {
            // Adds the straight-line distance between the stored previous position and the current
            // one. For example, (0,0) to (3,4) adds 5.
            _mouseDragDistance += CalculateMouseMovement(_previousMousePosition, currentPosition);
        }
        private double CalculateMouseMovement(Point2D previousPosition, Point2D currentPosition)
        {
            return Math.Sqrt(Math.Pow(previousPosition.X - currentPosition.X, 2) + Math.Pow(previousPosition.Y - currentPosition.Y, 2));
        }
        public bool BeyondThreshold()
        {
            return _mouseDragDistance > _thresholds.Drag;
        }
        public bool IsTap()
        {
            // Strictly below Tap, so a Tap threshold of zero never reports a tap. This is checked
            // independently of the Drag threshold.
            return _mouseDragDistance < _thresholds.Tap;
        }
        public bool IsObstacleRotation()
        {
            return _mouseDragDistance > _thresholds.ObstacleRotate;
        }
    }
}
