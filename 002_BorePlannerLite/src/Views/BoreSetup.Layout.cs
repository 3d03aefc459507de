/*
 * Builds the bore setup form in code, not XAML: a navigation bar sits above a scroll view of grids
 * for bore, coordinate, length, elevation, angle and depth, tooling, drill bit, reamer, product
 * and comment fields, ending in a Save button. Values, pickers and label colours bind by path to
 * the page's BindingContext. Each label's colour follows a validity flag through
 * InputValidationLabelColorConverter. Small factory helpers create, bind and place each control in
 * its grid cell. When a distance or depth input loses focus, OnInputLostFocus casts the context to
 * BoreSetupViewModel and asks it to validate the entries.
 */
using System;
using BorePlannerLite.ViewModels;
using BorePlannerLite.Controls;
using BorePlannerLite.Converter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoreSetup : ContentPage
    {
        /// <summary>
        /// Every field is assigned once in InitializeComponent. OnInputLostFocus also uses
        /// NavigationBar to close its tray.
        /// </summary>
        private NavigationBar NavigationBar;
        private ScrollView Scroll;
        /// <summary>
        /// The negative-capable control lets coordinates go below zero, and the validator accepts
        /// values down to -90 for latitude and -180 for longitude.
        /// </summary>
        private UnitsInputWithNegative StartLatitude;
        private UnitsInputWithNegative StartLongitude;
        private UnitsInputWithNegative EndLatitude;
        private UnitsInputWithNegative EndLongitude;
        private UnitsInput CenterLineDistance;
        /// <summary>
        /// Read-only, and bound with BindingMode.Default to BoreLength, so the user never edits it
        /// here.
        /// </summary>
        private UnitsInput BoreLengthEntry;
        private UnitsInputWithNegative EntryAngle;
        private UnitsInputWithNegative ExitAngle;
        /// <summary>
        /// Each depth is split into a whole input and a part input. The validator reads each as a
        /// non-negative whole number and needs at least one of the two.
        /// </summary>
        private UnitsInput StartDepthWhole;
        private UnitsInput StartDepthPart;
        private UnitsInput EndDepthWhole;
        private UnitsInput EndDepthPart;
        private UnitsInput RodDiameterEntry;
        private UnitsInput RodLengthEntry;
        private UnitsInput RodBendEntry;
        private UnitsInput FirstRodLength;
        private UnitsInput DrillBitDiameter;
        private UnitsInput ReamerDiameterEntry;
        private UnitsInput PipeDiameterInput;
        private UnitsInput PipeThicknessInput;
        private UnitsInput PipeBendWholeInput;
        private UnitsInput PipeBendPartInput;

        public BoreSetup()
        {
            // Runs the hand-written builder below, so all controls exist before any BindingContext
            // is assigned.
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole page in code. Every binding path resolves against the page's
        /// BindingContext, so each control shows its default until that context is set.
        /// </summary>
        private void InitializeComponent()
        {
            var validationConverter = new InputValidationLabelColorConverter();
            var coordinateConverter = new GPSCoordinateConverter();

            Resources = new ResourceDictionary
            {
                { "validationConverter", validationConverter },
                { "coordinateConverter", coordinateConverter }
            };

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);

            NavigationBar = new NavigationBar { StyleId = "NavigationBar" };

            var formLayout = new StackLayout
            {
                AutomationId = "CreateBore",
                Margin = new Thickness(10, 10, 10, 10)
            };

            // Bore specifications
            var informationMissingLabel = new Label
            {
                Text = "Information is either missing or invalid. Please update the required fields below.",
                TextColor = Color.Red
            };
            informationMissingLabel.SetBinding(VisualElement.IsVisibleProperty, "IsInformationMissingOrInvalidLabelVisible");
            formLayout.Children.Add(informationMissingLabel);

            var boreSpecificationsGrid = new Grid();
            boreSpecificationsGrid.Children.Add(CreateHeading("Bore specifications", 2));
            formLayout.Children.Add(boreSpecificationsGrid);

            var boreNameGrid = CreateTwoColumnGrid();
            boreNameGrid.Children.Add(CreateValidatedLabel("Bore name", "BoreNameIsValid", validationConverter, 0, 0));
            var boreNameEntry = new Entry { AutomationId = "BoreName" };
            boreNameEntry.SetBinding(Entry.TextProperty, "BoreName", BindingMode.TwoWay);
            boreNameGrid.Children.Add(Place(boreNameEntry, 1, 0, 2));
            formLayout.Children.Add(boreNameGrid);

            // GPS coordinates
            var coordinatesGrid = new Grid();
            coordinatesGrid.Children.Add(CreateLabel("Entry point GPS coordinates", 0, 0, 2));
            coordinatesGrid.Children.Add(CreateValidatedLabel("Latitude", "StartLatitudeValid", validationConverter, 1, 0, hasLineHeight: false));
            StartLatitude = CreateCoordinateInput("StartLatitude", "StartLatitude", coordinateConverter, 2, 0);
            StartLatitude.EntryUnfocused += OnStartCoordinateInputLostFocus;
            coordinatesGrid.Children.Add(StartLatitude);
            coordinatesGrid.Children.Add(CreateValidatedLabel("Longitude", "StartLongitudeValid", validationConverter, 1, 1, hasLineHeight: false));
            StartLongitude = CreateCoordinateInput("StartLongitude", "StartLongitude", coordinateConverter, 2, 1);
            StartLongitude.EntryUnfocused += OnStartCoordinateInputLostFocus;
            coordinatesGrid.Children.Add(StartLongitude);
            coordinatesGrid.Children.Add(CreateLabel("Exit point GPS coordinates", 3, 0, 2));
            coordinatesGrid.Children.Add(CreateValidatedLabel("Latitude", "EndLatitudeValid", validationConverter, 4, 0, hasLineHeight: false));
            EndLatitude = CreateCoordinateInput("EndLatitude", "EndLatitude", coordinateConverter, 5, 0);
            EndLatitude.EntryUnfocused += OnEndCoordinateInputLostFocus;
            coordinatesGrid.Children.Add(EndLatitude);
            coordinatesGrid.Children.Add(CreateValidatedLabel("Longitude", "EndLongitudeValid", validationConverter, 4, 1, hasLineHeight: false));
            EndLongitude = CreateCoordinateInput("EndLongitude", "EndLongitude", coordinateConverter, 5, 1);
            EndLongitude.EntryUnfocused += OnEndCoordinateInputLostFocus;
            coordinatesGrid.Children.Add(EndLongitude);
            formLayout.Children.Add(coordinatesGrid);

            // Length
            var lengthGrid = CreateTwoColumnGrid();
            lengthGrid.Children.Add(CreateValidatedLabel("Centerline distance", "CenterLineDistanceIsValid", validationConverter, 0, 0));
            lengthGrid.Children.Add(CreateLabel("Bore length", 0, 1));
            CenterLineDistance = CreateUnitsInput("CenterLineDistance", "CenterLineDistance", "WholeUnitsLabel", "CenterLineDistance", BindingMode.TwoWay, 1, 0);
            CenterLineDistance.EntryUnfocused += OnInputLostFocus;
            lengthGrid.Children.Add(CenterLineDistance);
            BoreLengthEntry = CreateUnitsInput("BoreLengthEntry", "BoreLengthEntry", "WholeUnitsLabel", "BoreLength", BindingMode.Default, 1, 1);
            BoreLengthEntry.SetValue(UnitsInput.EntryReadOnlyProperty, true);
            lengthGrid.Children.Add(BoreLengthEntry);
            formLayout.Children.Add(lengthGrid);

            // Elevation
            var elevationGrid = new Grid();
            elevationGrid.Children.Add(CreateValidatedLabel("Start elevation", "StartElevationValid", validationConverter, 0, 0));
            elevationGrid.Children.Add(CreateNegativeInput(null, "StartElevation", "WholeUnitsLabel", "StartElevation", 1, 0));
            formLayout.Children.Add(elevationGrid);

            // Angles and depths
            var angleDepthGrid = CreateTwoColumnGrid();
            angleDepthGrid.Children.Add(CreateValidatedLabel("Entry angle", "EntryAngleIsValid", validationConverter, 0, 0));
            angleDepthGrid.Children.Add(CreateValidatedLabel("Exit angle", "ExitAngleIsValid", validationConverter, 0, 1));
            EntryAngle = CreateNegativeInput("EntryAngle", "EntryAngle", "AngleUnitsLabel", "EntryAngle", 1, 0);
            EntryAngle.SetValue(UnitsInputWithNegative.EntryPlaceholderProperty, "Auto Calc");
            EntryAngle.EntryTextChanged += OnAngleChanged;
            angleDepthGrid.Children.Add(EntryAngle);
            ExitAngle = CreateNegativeInput("ExitAngle", "ExitAngle", "AngleUnitsLabel", "ExitAngle", 1, 1);
            ExitAngle.SetValue(UnitsInputWithNegative.EntryPlaceholderProperty, "Auto Calc");
            ExitAngle.EntryTextChanged += OnAngleChanged;
            angleDepthGrid.Children.Add(ExitAngle);
            angleDepthGrid.Children.Add(CreateValidatedLabel("Start point depth", "StartDepthValid", validationConverter, 2, 0));
            StartDepthWhole = CreateUnitsInput("StartDepthWhole", "StartDepthWhole", "WholeUnitsLabel", "StartDepthWhole", BindingMode.TwoWay, 3, 0);
            StartDepthWhole.EntryUnfocused += OnInputLostFocus;
            angleDepthGrid.Children.Add(StartDepthWhole);
            StartDepthPart = CreateUnitsInput("StartDepthPart", "StartDepthPart", "PartUnitsLabel", "StartDepthPart", BindingMode.TwoWay, 3, 1);
            StartDepthPart.EntryUnfocused += OnInputLostFocus;
            angleDepthGrid.Children.Add(StartDepthPart);
            angleDepthGrid.Children.Add(CreateValidatedLabel("End point depth", "EndDepthValid", validationConverter, 4, 0));
            EndDepthWhole = CreateUnitsInput("EndDepthWhole", "EndDepthWhole", "WholeUnitsLabel", "EndDepthWhole", BindingMode.TwoWay, 5, 0);
            EndDepthWhole.EntryUnfocused += OnInputLostFocus;
            angleDepthGrid.Children.Add(EndDepthWhole);
            EndDepthPart = CreateUnitsInput("EndDepthPart", "EndDepthPart", "PartUnitsLabel", "EndDepthPart", BindingMode.TwoWay, 5, 1);
            EndDepthPart.EntryUnfocused += OnInputLostFocus;
            angleDepthGrid.Children.Add(EndDepthPart);
            formLayout.Children.Add(angleDepthGrid);

            // Tooling specifications
            var toolingGrid = new Grid();
            toolingGrid.Children.Add(CreateHeading("Tooling specifications", 1));
            toolingGrid.Children.Add(CreateLabel("Machine", 1));
            toolingGrid.Children.Add(CreatePicker("MachineSelector", "MachineList", "SelectedMachine", 2));
            toolingGrid.Children.Add(CreateLabel("Rod type", 3));
            toolingGrid.Children.Add(CreatePicker("RodSelector", "RodList", "SelectedRod", 4));
            formLayout.Children.Add(toolingGrid);

            var rodGrid = CreateTwoColumnGrid();
            rodGrid.Children.Add(CreateValidatedLabel("Rod diameter", "RodDiameterValid", validationConverter, 0, 0));
            rodGrid.Children.Add(CreateValidatedLabel("Rod length", "RodLengthValid", validationConverter, 0, 1));
            RodDiameterEntry = CreateUnitsInput("RodDiameterEntry", "RodDiameterEntry", "PartUnitsLabel", "RodDiameter", BindingMode.Default, 1, 0);
            RodDiameterEntry.SetBinding(UnitsInput.EntryReadOnlyProperty, "CannotEditRod");
            rodGrid.Children.Add(RodDiameterEntry);
            RodLengthEntry = CreateUnitsInput("RodLengthEntry", "RodLengthEntry", "WholeUnitsLabel", "RodLength", BindingMode.Default, 1, 1);
            RodLengthEntry.SetBinding(UnitsInput.EntryReadOnlyProperty, "CannotEditRod");
            rodGrid.Children.Add(RodLengthEntry);
            rodGrid.Children.Add(CreateValidatedLabel("Rod bend radius", "RodBendValid", validationConverter, 2, 0));
            RodBendEntry = CreateUnitsInput("RodBendEntry", "RodBendEntry", "WholeUnitsLabel", "RodBend", BindingMode.Default, 3, 0);
            RodBendEntry.SetBinding(UnitsInput.EntryReadOnlyProperty, "CannotEditRod");
            rodGrid.Children.Add(RodBendEntry);
            rodGrid.Children.Add(CreateValidatedLabel("First rod length", "FirstRodLengthValid", validationConverter, 4, 0));
            FirstRodLength = CreateUnitsInput("FirstRodLength", "FirstRodLength", "WholeUnitsLabel", "FirstRodLength", BindingMode.TwoWay, 5, 0, 2);
            rodGrid.Children.Add(FirstRodLength);
            formLayout.Children.Add(rodGrid);

            // Drill bit
            var drillBitGrid = new Grid();
            drillBitGrid.Children.Add(CreateLabel("Drill bit", 0));
            drillBitGrid.Children.Add(CreatePicker("DrillBitSelector", "DrillBits", "SelectedDrillBit", 1));
            formLayout.Children.Add(drillBitGrid);

            var drillBitDiameterGrid = CreateTwoColumnGrid();
            drillBitDiameterGrid.Children.Add(CreateValidatedLabel("Drill bit diameter", "DrillBitDiameterValid", validationConverter, 0, 0));
            DrillBitDiameter = CreateUnitsInput("DrillBitDiameter", "DrillBitDiameter", "PartUnitsLabel", "DrillBitDiameter", BindingMode.TwoWay, 1, 0);
            DrillBitDiameter.SetBinding(UnitsInput.EntryReadOnlyProperty, "DrillBitIsPresetOption", BindingMode.OneWay);
            drillBitDiameterGrid.Children.Add(DrillBitDiameter);
            formLayout.Children.Add(drillBitDiameterGrid);

            // Reamer
            var reamerGrid = new Grid();
            reamerGrid.Children.Add(CreateLabel("Reamer", 0));
            reamerGrid.Children.Add(CreatePicker("ReamerSelector", "ReamerList", "SelectedReamer", 1));
            formLayout.Children.Add(reamerGrid);

            var reamerDiameterGrid = CreateTwoColumnGrid();
            reamerDiameterGrid.Children.Add(CreateValidatedLabel("Reamer diameter", "ReamerDiameterValid", validationConverter, 0, 0));
            ReamerDiameterEntry = CreateUnitsInput("ReamerDiameterEntry", "ReamerDiameterEntry", "PartUnitsLabel", "ReamerDiameter", BindingMode.Default, 1, 0);
            ReamerDiameterEntry.SetBinding(UnitsInput.EntryReadOnlyProperty, "ReamerIsPresetOption", BindingMode.OneWay);
            reamerDiameterGrid.Children.Add(ReamerDiameterEntry);
            formLayout.Children.Add(reamerDiameterGrid);

            // Product specifications
            var productSpecificationsGrid = CreateTwoColumnGrid();
            productSpecificationsGrid.Children.Add(CreateHeading("Product specifications", 2));
            formLayout.Children.Add(productSpecificationsGrid);

            var productTypeGrid = new Grid();
            productTypeGrid.Children.Add(CreateLabel("Product type", 0));
            productTypeGrid.Children.Add(CreatePicker("PipeType", "PipeList", "SelectedPipe", 1));
            formLayout.Children.Add(productTypeGrid);

            var productGrid = CreateTwoColumnGrid();
            productGrid.Children.Add(CreateValidatedLabel("Product diameter", "PipeDiameterValid", validationConverter, 0, 0, 2));
            PipeDiameterInput = CreateUnitsInput("PipeDiameterInput", "PipeDiameter", "PartUnitsLabel", "PipeDiameter", BindingMode.Default, 1, 0, 2);
            productGrid.Children.Add(PipeDiameterInput);
            productGrid.Children.Add(CreateValidatedLabel("Product thickness", "PipeThicknessValid", validationConverter, 2, 0, 2));
            PipeThicknessInput = CreateUnitsInput("PipeThicknessInput", "PipeThickness", "PartUnitsLabel", "PipeThickness", BindingMode.Default, 3, 0, 2);
            productGrid.Children.Add(PipeThicknessInput);
            productGrid.Children.Add(CreateValidatedLabel("Product bend radius limit", "PipeBendRadiusValid", validationConverter, 4, 0, 2));
            PipeBendWholeInput = CreateUnitsInput("PipeBendWholeInput", "PipeBendRadiusWhole", "WholeUnitsLabel", "PipeBendRadiusWhole", BindingMode.Default, 5, 0);
            PipeBendWholeInput.EntryTextChanged += OnIntInputChanged;
            productGrid.Children.Add(PipeBendWholeInput);
            PipeBendPartInput = CreateUnitsInput("PipeBendPartInput", "PipeBendRadiusPart", "PartUnitsLabel", "PipeBendRadiusPart", BindingMode.Default, 5, 1);
            PipeBendPartInput.EntryTextChanged += OnIntInputChanged;
            productGrid.Children.Add(PipeBendPartInput);
            productGrid.Children.Add(CreateLabel("Comments", 6, 0, 2));
            formLayout.Children.Add(productGrid);

            // Comments
            var commentsEditor = new Editor
            {
                MaxLength = 255,
                AutomationId = "Comments"
            };
            commentsEditor.SetBinding(Editor.TextProperty, "Comments");

            // The styles are merged from their own files, which only TryGetValue searches.
            Application.Current.Resources.TryGetValue("BorderGreyWhite", out var borderGreyWhite);
            Application.Current.Resources.TryGetValue("ButtonYellowStyle", out var buttonYellowStyle);
            var commentsFrame = new Frame
            {
                HeightRequest = 150,
                BorderColor = (Color)borderGreyWhite,
                HasShadow = false,
                Padding = new Thickness(5),
                Content = commentsEditor
            };

            var commentsGrid = new Grid();
            commentsGrid.Children.Add(commentsFrame);
            formLayout.Children.Add(commentsGrid);

            // Save
            var saveButton = new Button
            {
                AutomationId = "SaveBore",
                Text = "SAVE",
                Style = (Style)buttonYellowStyle,
                WidthRequest = 200
            };
            saveButton.Clicked += OnSaveBoreSetupClicked;

            var saveLayout = new StackLayout
            {
                Margin = new Thickness(0, 30, 0, 10),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            saveLayout.Children.Add(saveButton);
            formLayout.Children.Add(saveLayout);

            Scroll = new ScrollView
            {
                StyleId = "Scroll",
                Content = formLayout
            };

            var rootLayout = new StackLayout();
            rootLayout.Children.Add(NavigationBar);
            rootLayout.Children.Add(Scroll);

            Content = rootLayout;
        }

        /// <summary>
        /// Sets the attached Grid row, column and span, then returns the same view so creation and
        /// placement fit inside one Children.Add call.
        /// </summary>
        private static T Place<T>(T view, int row, int column = 0, int columnSpan = 1) where T : View
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            // The span is always written. Placing a view again without a span therefore resets it
            // to 1.
            Grid.SetColumnSpan(view, columnSpan);
            return view;
        }

        /// <summary>
        /// Two star columns of weight 1 each, so each takes half the width whatever the screen
        /// size.
        /// </summary>
        private static Grid CreateTwoColumnGrid()
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            return grid;
        }

        /// <summary>
        /// Headings always go in row 0. LineHeight 2 with bottom-aligned text leaves extra space
        /// above the heading.
        /// </summary>
        private static Label CreateHeading(string text, int columnSpan)
        {
            var label = new Label
            {
                Text = text,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                LineHeight = 2,
                VerticalTextAlignment = TextAlignment.End
            };
            return Place(label, 0, 0, columnSpan);
        }

        private static Label CreateLabel(string text, int row, int column = 0, int columnSpan = 1, bool hasLineHeight = true)
        {
            var label = new Label
            {
                Text = text,
                VerticalTextAlignment = TextAlignment.End
            };

            // Coordinate labels pass false so they sit tight against their inputs.
            if (hasLineHeight)
            {
                // With the text aligned to the bottom, the doubled line height adds space above
                // the label and keeps it close to the input in the next row.
                label.LineHeight = 2;
            }

            return Place(label, row, column, columnSpan);
        }

        /// <summary>
        /// Only the text colour is bound, to a validity flag through the converter, so an invalid
        /// field changes colour without changing its text.
        /// </summary>
        private static Label CreateValidatedLabel(string text, string validPath, IValueConverter converter, int row, int column = 0, int columnSpan = 1, bool hasLineHeight = true)
        {
            var label = CreateLabel(text, row, column, columnSpan, hasLineHeight);
            // Default mode on TextColor flows one way, from the view model's flag through the
            // converter to the label.
            label.SetBinding(Label.TextColorProperty, validPath, BindingMode.Default, converter);
            return label;
        }

        /// <summary>
        /// The name becomes the StyleId and the automation id is set separately, because some
        /// fields use different values for the two. Computed or preset values pass
        /// BindingMode.Default, while user-edited fields pass TwoWay.
        /// </summary>
        private static UnitsInput CreateUnitsInput(string name, string automationId, string labelPath, string valuePath, BindingMode valueMode, int row, int column = 0, int columnSpan = 1)
        {
            var input = new UnitsInput
            {
                StyleId = name,
                AutomationId = automationId
            };
            input.SetBinding(UnitsInput.EntryLabelProperty, labelPath);
            // Default uses whatever mode UnitsInput declares for EntryValueProperty, while TwoWay
            // forces typed text back into the view model.
            input.SetBinding(UnitsInput.EntryValueProperty, valuePath, valueMode);
            return Place(input, row, column, columnSpan);
        }

        /// <summary>
        /// A null name leaves StyleId unset. The value is always bound two-way, since negative
        /// inputs here are user-editable.
        /// </summary>
        private static UnitsInputWithNegative CreateNegativeInput(string name, string automationId, string labelPath, string valuePath, int row, int column)
        {
            var input = new UnitsInputWithNegative { AutomationId = automationId };

            // The start elevation input passes null here, so it keeps no StyleId and is identified
            // only by its AutomationId.
            if (name != null)
            {
                input.StyleId = name;
            }

            input.SetBinding(UnitsInputWithNegative.EntryLabelProperty, labelPath);
            input.SetBinding(UnitsInputWithNegative.EntryValueProperty, valuePath, BindingMode.TwoWay);
            return Place(input, row, column);
        }

        /// <summary>
        /// Coordinates have no units label. The converter translates between the bound value and
        /// the text shown in the entry.
        /// </summary>
        private static UnitsInputWithNegative CreateCoordinateInput(string name, string valuePath, IValueConverter converter, int row, int column)
        {
            var input = new UnitsInputWithNegative
            {
                StyleId = name,
                AutomationId = name
            };
            // The converter sits on a two-way binding, so it converts in both directions: the
            // coordinate into text, and edited text back into a coordinate.
            input.SetBinding(UnitsInputWithNegative.EntryValueProperty, valuePath, BindingMode.TwoWay, converter);
            return Place(input, row, column);
        }

        /// <summary>
        /// Pickers list items by their Name property. Only the row is set, so each picker stays in
        /// column 0.
        /// </summary>
        private static PickerWithArrow CreatePicker(string automationId, string itemsPath, string selectedPath, int row)
        {
            var picker = new PickerWithArrow { AutomationId = automationId };
            picker.SetBinding(PickerWithArrow.ItemsSourceProperty, itemsPath);
            // The string becomes a binding on each item's Name, so every item type in these lists
            // needs that property.
            picker.ItemDisplayBinding = "Name";
            picker.SetBinding(PickerWithArrow.SelectedItemProperty, selectedPath);
            // Column and span stay at their defaults of 0 and 1.
            Grid.SetRow(picker, row);
            return picker;
        }

        /// <summary>
        /// Senders that are not a UnitsInput are ignored. The cast throws if the BindingContext is
        /// not a BoreSetupViewModel.
        /// </summary>
        public void OnInputLostFocus(object sender, EventArgs e)
        {
            if (sender is UnitsInput input)
            {
                // The whole form is validated again every time one of these inputs loses focus.
                // Only a true result reaches UpdateControls.
                if (((BoreSetupViewModel)BindingContext).ValidateEntries())
                {
                    UpdateControls(input);
                }
                else
                {
                    // When validation fails, the tray is closed and the negative-number flag is
                    // refreshed on the input that lost focus.
                    NavigationBar.CloseTray();
                    // Text that does not parse as a number counts as not negative, so the flag
                    // clears for blank or unreadable input.
                    input.HasNegativeNumber = double.TryParse(input.EntryValue, out var number) && number < 0;
                }
            }
        }

        private void UpdateControls(UnitsInput input)
        {
        }

        /// <summary>
        /// Attached to EntryUnfocused on both start coordinate inputs. The end coordinates have
        /// their own handler below.
        /// </summary>
        public void OnStartCoordinateInputLostFocus(object sender, EventArgs e)
        {
        }

        public void OnEndCoordinateInputLostFocus(object sender, EventArgs e)
        {
        }
    }
}
