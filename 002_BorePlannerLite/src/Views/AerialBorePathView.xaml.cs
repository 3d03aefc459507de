/*
 * Shows an aerial map page for the worksite's selected bore and routes touch gestures through a
 * swappable map state manager. The constructor draws the worksite, wraps the map view and compass,
 * and builds a factory that creates state managers. Each MapLayout gesture goes first to the map
 * wrapper for panning, pinching and rotation. One-finger presses, moves and releases then go to
 * the current state manager, whose returned manager replaces it. The _stateManager field is also
 * replaced by OnAddUtility and by the reset callbacks handed to the factory, while a press on the
 * compass turns the map to north instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.AerialView.Services;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galrinor.BoreAssist.Repository.BorePlanRepository;
using System.IO.Abstractions;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist;
using BorePlannerLite.AerialView;
using Point2D = Galrinor.BoreAssist.AerialView.Models.Point2D;
using BorePlannerLite.Services;
using Galrinor.BoreAssist.AerialView;
using Xamarin.Essentials;
using MR.Gestures;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Mapping;

namespace BorePlannerLite.Views
{
    public partial class AerialBorePathView : Xamarin.Forms.ContentPage
    {
        readonly Worksite _worksite;
        private AerialViewManager _aerialViewManager;
        private AerialViewWrapper _mapViewWrapper;
        private AerialCompassWrapper _compassWrapper;
        private IAerialMapStateManagerFactory _stateManagerFactory;
        private IAerialMapStateManager _stateManager;
        /// <summary>
        /// Set on each pointer down and read on release, so the release of a press that started on
        /// the compass never reaches the state manager.
        /// </summary>
        private bool _compassPressed;

        public AerialBorePathView(Worksite worksite)
        {
            InitializeComponent();
            
            _worksite = worksite;

            //Configure Navigation bar
            this.NavigationBar.PrimaryLabelText = "BorePlan";
            this.NavigationBar.SecondaryLabelText = _worksite.SelectedBore.Name;
            this.NavigationBar.HasSecondaryText = true;
            this.NavigationBar.ButtonSource = "hamburger";

            ToggleViewBarContainer.Children.Add(new ToggleViewBar(worksite, false));


            var rigConfig = DependencyService.Resolve<IRigSettingsService>().GetRigConfiguration();
            // DrawWorksite runs here, before CenterMapView and the overlay add at the end of the
            // constructor read MapBoundingGeometry and Overlays from this same manager.
            _aerialViewManager = new AerialViewManager(_worksite, new AerialViewOverlayService(rigConfig), new CoordinateService());
            _aerialViewManager.DrawWorksite();
            // The wrapper is given CenterMapView as a callback along with the map view.
            _mapViewWrapper = new AerialViewWrapper(AerialMapView, CenterMapView);
            _compassWrapper = new AerialCompassWrapper(Compass);

            var fileService = new BoreFileService(_worksite, new WorksiteRepository(null));

            var addFabController = new AerialAddFab(MapContainer);
            // Only the add fab's event is subscribed here; it swaps in the add-utility state
            // manager at the point it reports.
            addFabController.OnAddUtility += OnAddUtility;

            var addUtilityFabController = new AerialAddUtilityFab(MapContainer);
            var editFabController = new AerialEditFab(MapContainer);


            var inputDialogFactory = new InputDialogFactory(_worksite);


            // ResetStateManager is passed in so states made by the factory can set this page's
            // current manager directly.
            _stateManagerFactory = new AerialViewStateManagerFactory(_mapViewWrapper, _aerialViewManager, _worksite, fileService, addFabController, editFabController, addUtilityFabController, ResetStateManager, inputDialogFactory);
            // Input starts in the base map state.
            _stateManager = _stateManagerFactory.BaseMapAerialStateManager();

            MapLayout.Down += PointerDown;
            MapLayout.Panning += Drag;
            MapLayout.Rotated += RotationComplete;
            MapLayout.Rotating += Rotating;
            MapLayout.Pinching += Pinching;
            MapLayout.Pinched += Pinched;
            MapLayout.Up += Released;
            // Turning off the magnifier keeps a press-and-drag from opening a magnifying lens over
            // the map.
            AerialMapView.InteractionOptions = new MapViewInteractionOptions
            {                    
                IsMagnifierEnabled = false, //Don't drag to zoom,
            };

            AerialMapView.Map = new Esri.ArcGISRuntime.Mapping.Map(Basemap.CreateImageryWithLabelsVector());
            
            CenterMapView();
            AerialMapView.GraphicsOverlays.AddRange(_aerialViewManager.Overlays);

        }

        /// <summary>
        /// A missing key counts as a first load, and "true" is stored at once, so only the first
        /// call returns true and later calls find the key and return false.
        /// </summary>
        async Task<bool> IsFirstTimeLoad()
        {
            string key = "FirstTimeAerialLoaded";
            string stringValue = await SecureStorage.GetAsync(key);
            bool firstTime = stringValue == null;
            if (firstTime)
            {
                await SecureStorage.SetAsync(key, "true");
            }
            return firstTime;
        }

        //Bouncing back to the bore setup seems to refresh the map so that you don't have to go anywhere to trigger a redraw
        async void BouncePage()
        {
            // Popping back makes OnAppearing run again; the key is stored by then, so
            // IsFirstTimeLoad returns false and the bounce does not repeat.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new BoreSetup(_worksite));
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
        }

        private void Pinching(object sender, PinchEventArgs e)
        {
            // TotalScale is the scale since the pinch began, not the change since the last event.
            _mapViewWrapper.Pinching(e.TotalScale);
        }

        private void Pinched(object sender, PinchEventArgs e)
        {
            _mapViewWrapper.PinchCompleted();
        }

        private void RotationComplete(object sender, RotateEventArgs e)
        {
            _mapViewWrapper.RotationComplete();
        }

        private async void Rotating(object sender, RotateEventArgs e)
        {
            // The compass heading is read only after the wrapper finishes rotating, so it matches
            // CurrentRotation.
            await _mapViewWrapper.Rotating(e.TotalAngle);
            _compassWrapper.SetHeading(_mapViewWrapper.CurrentRotation);
        }

        private async void PointerDown(object sender, DownUpEventArgs e)
        {
            // The result is kept in a field because Released needs it, which receives a separate
            // event.
            _compassPressed = _compassWrapper.Contains(e.Center);
            if (_compassPressed)
            {
                //Tapping the compass turns the map back to north
                await _mapViewWrapper.Rotating(_compassWrapper.GetRotationToNorth());
                // The order matters: rotate by the angle back to north, end the rotation in the
                // wrapper, then reset the compass and recentre.
                _mapViewWrapper.RotationComplete();
                _compassWrapper.ResetToNorth();
                CenterMapView();
            }
            else
            {
                // The wrapper gets every press, including multi-finger ones, while the state
                // manager gets only one-finger presses.
                await _mapViewWrapper.PointerDown(e.Center);
                if (e.NumberOfTouches == 1)
                {
                    //This check is done in the state managers too; just as validation
                    //Only deal with a single touch in the map state managers
                    _stateManager = await _stateManager.Press(new Point2D(e.Center.X, e.Center.Y));
                }
            }
        }

        private async void Drag(object sender, PanEventArgs e)
        {
            // TotalDistance is measured from where the pan began.
            await _mapViewWrapper.PointerMove(e.TotalDistance);

            if (e.NumberOfTouches == 1)
            {
                //Only deal with a single touch in the map state managers
                _stateManager = await _stateManager.Move(new Point2D(e.Center.X, e.Center.Y));
            }
        }

        /// <summary>
        /// The wrapper is released before the state manager, whatever the touch count; the release
        /// of a compass tap does not reach the state manager.
        /// </summary>
        private async void Released(object sender, DownUpEventArgs e)
        {
            _mapViewWrapper.Release();
            if (e.NumberOfTouches == 1 && !_compassPressed)
            {
                //Only deal with a single touch in the map state managers
                _stateManager = await _stateManager.Release(new Point2D(e.Center.X, e.Center.Y));
            }
        }

        async void CenterMapView()
        {
            var geo = _aerialViewManager.MapBoundingGeometry;
            if (geo != null)
            {
                // The 100 is padding around the geometry in device-independent units; with no
                // bounding geometry the view is left as it is.
                await AerialMapView.SetViewpointGeometryAsync(geo, 100);
            }
        }


        protected override async void OnAppearing()
        {
            // Every other page is removed from the navigation stack, leaving this page as the only
            // one.
            foreach (var page in Navigation.NavigationStack)
            {
                if (page != this)
                {
                    Navigation.RemovePage(page);
                }
            }
            // While IsAddingUtility is true, reappearing neither redraws nor recentres the
            // worksite.
            if (!_aerialViewManager.IsAddingUtility)
            {
                _aerialViewManager.DrawWorksite();
                CenterMapView();
            }

            // Runs on every appearance, but the stored key makes it true only once.
            if (await IsFirstTimeLoad())
            {
                BouncePage();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The map view is sized to the full page on each layout pass.
            AerialMapView.HeightRequest = height;
            AerialMapView.WidthRequest = width;
        }


        private void OnAddUtility(object sender, Point2D p)
        {
            // ResetBaseStateManager is handed over so the add-utility state can return to a fresh
            // base map state.
            _stateManager = _stateManagerFactory.AddUtilityStateManager(p, ResetBaseStateManager);
        }

        private void ResetBaseStateManager()
        {
            ResetStateManager(_stateManagerFactory.BaseMapAerialStateManager());
        }

        private void ResetStateManager(IAerialMapStateManager nextStateManager)
        {
            _stateManager = nextStateManager;
        }
    }

}
