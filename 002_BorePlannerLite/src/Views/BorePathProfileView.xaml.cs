/*
 * Shows a bore path profile on a SkiaSharp canvas and turns touches into pan, pinch zoom, item
 * drag and tap actions on the view model. Handle_Touch either closes an open pop-up wheel or sends
 * the event to the press, move or release handler. Those handlers share tapItem, lastPosition,
 * totalTouchDistance and isDragging across one gesture. On release, a short tap on empty space
 * opens an add wheel, a tap on an item opens an edit wheel or a topography editor, and a finished
 * drag saves. Touch coordinates are divided by localScale, matching the bounds passed to Draw, and
 * PersistChanges writes the bore file, closes pop-ups and repaints.
 */
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.ProfileView;
using Galrinor.BoreAssist.Repository.BorePlanRepository;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BorePlannerLite.Views
{
    public partial class BorePathProfileView : ContentPage
    {
        // The pixel height of a touch will change between physical devices
        // over the same length of movement. This scaling factor shrinks it
        // to normalize to the same physical size on different phones.
        private readonly float localScale = 2;
        /// <summary>
        /// Built with localScale, so its drawing and hit-testing work in the same divided
        /// coordinates that the touch handlers pass in.
        /// </summary>
        private readonly BorePathProfileViewModel viewModel;
        private readonly Worksite _worksite;
        /// <summary>
        /// Previous scaled finger position, used to add up how far the finger has moved during the
        /// current gesture.
        /// </summary>
        private SKPoint lastPosition;
        /// <summary>
        /// Item hit by the last press, or null for empty space. It stays set after release, so the
        /// wheel button handlers and SetIsSelectedTo still act on it.
        /// </summary>
        private IProfileViewItem tapItem;
        /// <summary>
        /// Threshold in scaled units. A gesture whose path is shorter than 12 is a tap; once the
        /// path reaches 12 while an item is held, it becomes a drag.
        /// </summary>
        private static readonly int totalTouchTapDistance = 12;
        /// <summary>
        /// Action types without an entry here, such as Cancelled, are ignored by Handle_Touch.
        /// </summary>
        private Dictionary<SKTouchAction, Action<SKTouchEventArgs>> touchAction;
        private BoreFileService boreFileService;
        private TouchTrackingService touchTrackingService;
        /// <summary>
        /// Path length of the current gesture. HandlePressed resets it, and it only grows
        /// afterwards, so a drag that starts keeps going until release.
        /// </summary>
        private float totalTouchDistance;
        /// <summary>
        /// Set once a drag begins, so that release saves the moved item instead of treating the
        /// gesture as a tap.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Last allocated size. Both start at 0, so the first allocation with a real size always
        /// passes the change check in OnSizeAllocated.
        /// </summary>
        private double _width;
        private double _height;

        public BorePathProfileView(Worksite worksite)
        {
            InitializeComponent();
            _worksite = worksite;
            touchTrackingService = new TouchTrackingService();
            boreFileService = new BoreFileService(worksite, new WorksiteRepository(null));
            // This configuration only feeds the view model; HandleReleased resolves it again on
            // each release for the units services.
            var rigConfiguration = DependencyService.Resolve<IRigSettingsService>().GetRigConfiguration();
            viewModel = new BorePathProfileViewModel(_worksite, localScale, rigConfiguration);
            touchAction = new Dictionary<SKTouchAction, Action<SKTouchEventArgs>>()
            {
                { SKTouchAction.Pressed, HandlePressed },
                { SKTouchAction.Moved, HandleMove },
                { SKTouchAction.Released, HandleReleased }
            };
            NavigationBar.PrimaryLabelText = "BorePlan";
            NavigationBar.SecondaryLabelText = _worksite.SelectedBore.Name;
            NavigationBar.HasSecondaryText = true;
            NavigationBar.ButtonSource = "hamburger";

            BindingContext = viewModel;

            ToggleViewBarContainer.Children.Add(new ToggleViewBar(_worksite, true));

        }

        private void Handle_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Pixel size is divided by localScale to match the touch coordinates; for example, a
            // 1080x1920 surface is drawn as 540x960.
            var scaledBounds = new SKSize(e.Info.Width / localScale, e.Info.Height / localScale);

            viewModel.Draw(scaledBounds, e.Surface.Canvas);
        }

        private void Handle_Touch(object sender, SKTouchEventArgs e)
        {
            // Wheels are added to CanvasLayout after its first child, so more than one child means
            // a pop-up is open. Any touch then only closes it and is not dispatched.
            if (CanvasLayout.Children.Count > 1)
            {
                RemoveExistingPopUp();
            } else {
                if (touchAction.TryGetValue(e.ActionType, out var action))
                {
                    action(e);
                }
                // Marking the event handled keeps SkiaSharp sending the Moved and Released events
                // for this touch to the canvas.
                e.Handled = true;
            };
            BoreView.InvalidateSurface();
        }

        private void RemoveExistingPopUp()
        {
            // Removes index 1 repeatedly, so every pop-up goes and only the first child stays.
            while (CanvasLayout.Children.Count > 1)
            {
                CanvasLayout.Children.RemoveAt(1);
            }

            // Turn off highlighting of any selectable item
            SetIsSelectedTo(false);

            // 'Unlock' the rod-by-rod display for recalculation of scroll point
            viewModel.InvalidateRodByRod();
        }

        private SKPoint LocalScaleLocation(SKPoint location)
        {
            // For example, with localScale 2, a touch at (300, 500) becomes (150, 250).
            return new SKPoint(location.X / localScale, location.Y / localScale);
        }

        private void HandlePressed(SKTouchEventArgs e)
        {
            totalTouchDistance = 0;

            // Tracked in scaled coordinates, so DeltaX and DeltaScale come back in the same units
            // the view model uses.
            touchTrackingService.Track(e.Id, LocalScaleLocation(e.Location));
            var location = LocalScaleLocation(e.Location);
            lastPosition = location;

            // The hit result decides, on release, between the add wheel, the edit wheel and a
            // drag.
            tapItem = viewModel.Tap(location.X, location.Y);
        }

        private void HandleMove(SKTouchEventArgs e)
        {
            touchTrackingService.Track(e.Id, LocalScaleLocation(e.Location));

            // With more than one tracked finger the move only zooms; no pan or drag happens.
            if (touchTrackingService.IsMultiTouch())
            {
                HandleMultitouchMove();
            } else
            {
                HandleSingleTouchMove(e);
            }
            BoreView.InvalidateSurface();
        }

        private void HandleMultitouchMove()
        {
            // Passes the pinch scale change together with the X where the gesture began.
            viewModel.Zoom(touchTrackingService.DeltaScale(), touchTrackingService.GestureStartX());
        }

        private void HandleSingleTouchMove(SKTouchEventArgs e)
        {
            // Adds the distance from the previous position, so the total is how far the finger
            // has travelled.
            var location = LocalScaleLocation(e.Location);
            // For example, moving from (100, 100) to (103, 104) adds 5, so a drag can start after
            // about three such moves.
            var locationDelta = SKPoint.Distance(location, lastPosition);
            lastPosition = location;
            totalTouchDistance += locationDelta;

            // A pressed item is only dragged once the path reaches the threshold; smaller moves,
            // and moves that started on empty space, pan instead.
            if (tapItem != null && totalTouchDistance >= totalTouchTapDistance)
            {
                isDragging = true;
                viewModel.DragItem(LocalScaleLocation(e.Location));
                BoreView.InvalidateSurface();
            } else
            {
                // Pans by this finger's horizontal change since its previous tracked position.
                viewModel.Pan(touchTrackingService.DeltaX(e.Id));
            }
        }

        private void HandleReleased(SKTouchEventArgs e)
        {
            // Ends tracking for all fingers, so the next press starts a fresh gesture.
            touchTrackingService.StopTracking();
            var location = LocalScaleLocation(e.Location);
            var locationDelta = SKPoint.Distance(location, lastPosition);
            var rigConfiguration = DependencyService.Resolve<IRigSettingsService>().GetRigConfiguration();
            // Adds the last segment, so a release far from the last move position still counts
            // toward the path length.
            totalTouchDistance += locationDelta;

            bool isTap = totalTouchDistance < totalTouchTapDistance;
            // Only a press that hit nothing and stayed under the tap threshold offers to add an
            // item.
            bool TapToAddNewItem = tapItem == null && isTap;
            // show an add menu
            if (TapToAddNewItem)
            {
                // X of the converted bore-path point is the distance along the centre line; depth
                // comes separately from the view model.
                var distanceAlongCenterLine = viewModel.ConvertToBorePathPoint(location).X;
                var depth = viewModel.GetDepthAtLocation(location);

                AddWheel addWheel = new AddWheel();

                // Each button handler captures the position worked out at release and passes
                // PersistChanges on to the input page it opens.
                addWheel.AddUtilityButtonClicked += (object sender, EventArgs args) =>
                {
                    Application.Current.MainPage.Navigation.PushModalAsync(new UtilityInput(_worksite, new Galrinor.BoreAssist.Services.UnitsService(rigConfiguration), distanceAlongCenterLine, depth, PersistChanges));
                };

                addWheel.AddTargetButtonClicked += (object sender, EventArgs args) =>
                {
                    Application.Current.MainPage.Navigation.PushModalAsync(new TargetInput(_worksite.SelectedBore, new Galrinor.BoreAssist.Services.UnitsService(rigConfiguration), distanceAlongCenterLine, depth, PersistChanges));
                };

                addWheel.AddTopographyButtonClicked += (object sender, EventArgs args) =>
                {
                    // Topography gets the converted point's Y rather than the depth used by the
                    // utility and target pages.
                    Application.Current.MainPage.Navigation.PushModalAsync(new TopographyInput(_worksite.SelectedBore, new Galrinor.BoreAssist.Services.UnitsService(rigConfiguration), distanceAlongCenterLine, viewModel.ConvertToBorePathPoint(location).Y, PersistChanges));
                };

                // The wheel is added before its bounds are set; the bounds use the wheel's Width
                // and Height at that moment.
                CanvasLayout.Children.Add(addWheel);
                (double x, double y) = AdjustWheelLayoutBounds(e.Location, addWheel, 2);
                AbsoluteLayout.SetLayoutBounds(addWheel, new Rectangle(
                  x, y, addWheel.Width, addWheel.Height));
            }  // Finish part of a dragging movement
            else if (isDragging)
            {
                // A drag needs a non-null tapItem, so this branch never competes with the
                // add-wheel branch above.
                viewModel.StopDragging();
                isDragging = false;
                // Persist data
                PersistChanges(null, null);
            }  // Touch tap on an existing item
            else if (isTap)
            {
                // End and boundary topography points go straight to their editor with no wheel, so
                // no delete option is offered for them.
                if (TapItemIsRequiredTopography())
                {
                    Application.Current.MainPage.Navigation.PushModalAsync(new TopographyInput(_worksite.SelectedBore, new Galrinor.BoreAssist.Services.UnitsService(rigConfiguration), (Galrinor.BoreAssist.Models.TopographyPoint)tapItem.GetBoreItemParent(), PersistChanges));
                } else
                {
                    EditWheel editWheel = new EditWheel();

                    editWheel.EditButtonClicked += (object sender, EventArgs args) =>
                    {
                        // The profile item's type picks the model type that its parent is cast to
                        // and the input page that opens.
                        if (tapItem is UtilityPoint)
                        {
                            Application.Current.MainPage.Navigation.PushModalAsync(new UtilityInput(_worksite, new Galrinor.BoreAssist.Services.UnitsService(rigConfiguration), viewModel.ConvertToBorePathPoint(location), (Utility)tapItem.GetBoreItemParent(), PersistChanges));
                        }
                        if (tapItem is Galrinor.BoreAssist.ProfileView.TargetPoint)
                        {
                            Application.Current.MainPage.Navigation.PushModalAsync(new TargetInput(_worksite.SelectedBore, new Galrinor.BoreAssist.Services.UnitsService(rigConfiguration), (Galrinor.BoreAssist.Models.TargetPoint)tapItem.GetBoreItemParent(), PersistChanges));
                        }
                        if (tapItem is Galrinor.BoreAssist.ProfileView.TopographyPoint)
                        {
                            Application.Current.MainPage.Navigation.PushModalAsync(new TopographyInput(_worksite.SelectedBore, new Galrinor.BoreAssist.Services.UnitsService(rigConfiguration), (Galrinor.BoreAssist.Models.TopographyPoint)tapItem.GetBoreItemParent(), PersistChanges));
                        }
                    };

                    editWheel.DeleteButtonClicked += (object sender, EventArgs args) =>
                    {
                        // Deletes and then persists; PersistChanges also closes this wheel and
                        // clears the selection.
                        viewModel.DeleteItem(tapItem);
                        PersistChanges(null, null);
                    };

                    CanvasLayout.Children.Add(editWheel);
                    (double x, double y) = AdjustWheelLayoutBounds(e.Location, editWheel, 1);
                    AbsoluteLayout.SetLayoutBounds(editWheel, new Rectangle(
                      x, y, editWheel.Width, editWheel.Height));

                    // Highlights the tapped item while the wheel is open; RemoveExistingPopUp
                    // turns it off again.
                    SetIsSelectedTo(true);
                }

            }
        }

        /// <summary>
        /// True when the tapped topography's X matches, within 0.001, the first or last point in
        /// the list, or a point lying at the bore's start or end X.
        /// </summary>
        private bool TapItemIsRequiredTopography()
        {
            if (!(tapItem is Galrinor.BoreAssist.ProfileView.TopographyPoint)) return false;

            var precision = 0.001;
            Galrinor.BoreAssist.Models.TopographyPoint tappedTopo = tapItem.GetBoreItemParent() as Galrinor.BoreAssist.Models.TopographyPoint;
            List<Galrinor.BoreAssist.Models.TopographyPoint> allTopos = _worksite.SelectedBore.TopographyPoints;
            // First Topopoint in the list
            Galrinor.BoreAssist.Models.TopographyPoint firstTopo = allTopos.First();
            // Last Topopoint in the list
            Galrinor.BoreAssist.Models.TopographyPoint lastTopo = allTopos.Last();

            bool isFirstTopo = Math.Abs(firstTopo.RelativeBorePoint.X - tappedTopo.RelativeBorePoint.X) < precision;
            bool isLastTopo = Math.Abs(lastTopo.RelativeBorePoint.X - tappedTopo.RelativeBorePoint.X) < precision;
            // Finds the first topography point whose X lies within precision of the bore start X,
            // then checks that the tapped point shares that X.
            bool isAtBoreStart = Math.Abs(
                allTopos.FirstOrDefault(t => Math.Abs(t.RelativeBorePoint.X - _worksite.SelectedBore.Start.X) < precision)
                .RelativeBorePoint.X - tappedTopo.RelativeBorePoint.X)
                < precision;
            bool isAtBoreEnd = Math.Abs(
                allTopos.FirstOrDefault(t => Math.Abs(t.RelativeBorePoint.X - _worksite.SelectedBore.End.X) < precision)
                .RelativeBorePoint.X - tappedTopo.RelativeBorePoint.X)
                < precision;

            return isFirstTopo || isLastTopo || isAtBoreStart || isAtBoreEnd;
        }

        private (double, double) AdjustWheelLayoutBounds(SKPoint loc, Grid wheel, int numRows)
        {
            double x;
            double y;

            // Try to fit the wheel near the tap, but don't go off screen.
            x = loc.X / DeviceDisplay.MainDisplayInfo.Density - (wheel.Width * 0.5);
            if (numRows == 1)
            {
                y = loc.Y / DeviceDisplay.MainDisplayInfo.Density - (wheel.Height * 0.5);
            } else if (numRows == 2)
            {
                y = loc.Y / DeviceDisplay.MainDisplayInfo.Density - (wheel.Height * 0.75);
            } else
            {
                // Only one- and two-row wheels are placed; any other count throws.
                throw new ArgumentException("Invalid number of rows");
            }

            // Clamps with a 5-unit margin. For example, x = -20 becomes 5, and with BoreView width
            // 400 and wheel width 200, x = 250 becomes 195.
            if (x < 0)
            {
                x = 5;
            }
            else if (x > BoreView.Width - wheel.Width)
            {
                x = BoreView.Width - wheel.Width - 5;
            }

            if (y < 0)
            {
                y = 5;
            }
            else if (y > BoreView.Height - wheel.Height)
            {
                y = BoreView.Height - wheel.Height - 5;
            }

            return (x, y);
        }


        private void SetIsSelectedTo(bool isSelected)
        {
            if (tapItem != null)
            {
                // Only parents that implement ISelectable are highlighted; other items are left
                // unchanged.
                ISelectable selectable = tapItem.GetBoreItemParent() as ISelectable;
                if (selectable != null)
                {
                    selectable.IsSelected = isSelected;
                }
            }
        }

        public void PersistChanges(object sender, EventArgs args)
        {
            // Saves the whole bore file first, then closes pop-ups, which also clears the
            // selection highlight.
            boreFileService.SaveBoreFile();
            RemoveExistingPopUp();
            BoreView.InvalidateSurface(); // Refresh display with updates
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Ignores repeat allocations that change both dimensions by less than 0.1.
            if (Math.Abs(width - _width) < .1 && Math.Abs(height - _height) < .1)
                return;

            _width = width;
            _height = height;

            // An open wheel's position was clamped to the old bounds, so it is closed before the
            // profile is rebuilt for the new size.
            RemoveExistingPopUp();
            viewModel.InvalidateManager();
            BoreView.InvalidateSurface();
        }
    }
}
