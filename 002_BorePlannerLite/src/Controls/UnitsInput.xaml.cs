/*
 * Wraps a numeric Entry and a unit Label in a two-column grid and exposes them through bindable
 * properties. Text flows both ways: setting EntryValue writes the Entry's Text in SetEntryValue,
 * and every Text change on the Entry is copied back into EntryValue by EntryPropertyChanged, so a
 * TwoWay binding also sees typed input. The event-typed properties let XAML attach TextChanged and
 * Unfocused handlers, which their change callbacks forward onto the inner Entry. EntryReadOnly
 * switches the Entry to read-only and greys both texts.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;

namespace BorePlannerLite.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnitsInput : Grid
    {
        /// <summary>
        /// Stores a handler delegate as a bindable value; the change callback is what actually
        /// attaches it to the inner Entry, so each new value adds one more subscription instead of
        /// replacing the previous one.
        /// </summary>
        public static readonly BindableProperty EntryTextChangedProperty = BindableProperty.Create(
            propertyName: "EntryTextChanged",
            returnType: typeof(EventHandler<TextChangedEventArgs>),
            declaringType: typeof(UnitsInput),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SetEntryTextChanged);

        /// <summary>
        /// Adding a handler goes through SetValue, so the subscription itself happens in
        /// SetEntryTextChanged; with several handlers added, each becomes the property value in
        /// turn and is attached as it arrives.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> EntryTextChanged
        {
            add => SetValue(EntryTextChangedProperty, value);
            remove { }
        }

        /// <summary>
        /// Subscribes the new delegate to UnitsEntry.TextChanged; oldValue is ignored, so earlier
        /// handlers stay attached.
        /// </summary>
        private static void SetEntryTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as UnitsInput).UnitsEntry.TextChanged += newValue as EventHandler<TextChangedEventArgs>;
        }



        /// <summary>
        /// Works like EntryTextChangedProperty, but for the Entry losing focus.
        /// </summary>
        public static readonly BindableProperty EntryUnfocusedProperty = BindableProperty.Create(
            propertyName: "EntryUnfocused",
            returnType: typeof(EventHandler<FocusEventArgs>),
            declaringType: typeof(UnitsInput),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SetEntryUnfocused);

        public event EventHandler<FocusEventArgs> EntryUnfocused
        {
            add => SetValue(EntryUnfocusedProperty, value);
            remove { }
        }

        /// <summary>
        /// Attaches the new handler to UnitsEntry.Unfocused without detaching the previous one.
        /// </summary>
        private static void SetEntryUnfocused(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as UnitsInput).UnitsEntry.Unfocused += newValue as EventHandler<FocusEventArgs>;
        }



        /// <summary>
        /// TwoWay by default, so a binding on EntryValue also receives text typed into the Entry;
        /// the null default leaves the Entry empty until a value arrives.
        /// </summary>
        public static readonly BindableProperty EntryValueProperty = BindableProperty.Create(
            propertyName: "EntryValue",
            returnType: typeof(string),
            declaringType: typeof(UnitsInput),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: SetEntryValue);

        public string EntryValue
        {
            get => (string)GetValue(EntryValueProperty);
            set => SetValue(EntryValueProperty, value);
        }

        /// <summary>
        /// Pushes a new value into the Entry. The Entry's resulting Text change makes
        /// EntryPropertyChanged write the same string back into EntryValue, which equals the
        /// current value, so the round trip ends there.
        /// </summary>
        private static void SetEntryValue(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as UnitsInput).UnitsEntry.Text = newValue as string;
        }

        /// <summary>
        /// Whether the entry held a negative number when the page last checked it; the page sets
        /// it.
        /// </summary>
        public bool HasNegativeNumber { get; set; }

        /// <summary>
        /// The PropertyChanged subscription has to follow InitializeComponent, because UnitsEntry
        /// is created there and is null before it.
        /// </summary>
        public UnitsInput()
        {
            InitializeComponent();
            UnitsEntry.PropertyChanged += EntryPropertyChanged;
        }




        /// <summary>
        /// Filters the Entry's PropertyChanged stream down to Text changes: typing 2 after 1 sets
        /// EntryValue to "12", while changes to Placeholder, TextColor or IsReadOnly are ignored.
        /// </summary>
        private void EntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                EntryValue = ((Entry)sender).Text;
            }
        }




        /// <summary>
        /// Unit text for the Label, which sits in the auto-width right column over the end of the
        /// Entry, since the Entry spans both columns.
        /// </summary>
        public static readonly BindableProperty EntryLabelProperty = BindableProperty.Create(
            propertyName: "EntryLabel",
            returnType: typeof(string),
            declaringType: typeof(UnitsInput),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SetEntryLabel);

        public string EntryLabel
        {
            get => (string)GetValue(EntryLabelProperty);
            set => SetValue(EntryLabelProperty, value);
        }

        private static void SetEntryLabel(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as UnitsInput).UnitsLabel.Text = newValue as string;
        }




        /// <summary>
        /// Hint text shown in the Entry while it is empty.
        /// </summary>
        public static readonly BindableProperty EntryPlaceholderProperty = BindableProperty.Create(
            propertyName: "EntryPlaceholder",
            returnType: typeof(string),
            declaringType: typeof(UnitsInput),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SetEntryPlaceholder);

        public bool EntryReadOnly
        {
            get => (bool)GetValue(EntryReadOnlyProperty);
            set => SetValue(EntryReadOnlyProperty, value);
        }

        /// <summary>
        /// Defaults to false, and SetReadOnly runs only when the value changes, so until it is
        /// first set the text colors are the controls' own defaults, not the black that SetReadOnly
        /// applies.
        /// </summary>
        public static readonly BindableProperty EntryReadOnlyProperty = BindableProperty.Create(
            propertyName: "EntryReadOnly",
            returnType: typeof(bool),
            declaringType: typeof(UnitsInput),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SetReadOnly);

        public string EntryPlaceholder
        {
            get => (string)GetValue(EntryPlaceholderProperty);
            set => SetValue(EntryPlaceholderProperty, value);
        }

        private static void SetEntryPlaceholder(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as UnitsInput).UnitsEntry.Placeholder = newValue as string;
        }

        /// <summary>
        /// Applies read-only state together with a matching color to both the Entry and the unit
        /// Label: true gives gray text, false gives black, so the unit reads as disabled along with
        /// its value.
        /// </summary>
        private static void SetReadOnly(BindableObject bindable, object oldValue, object newValue)
        {
            var unitsInput = bindable as UnitsInput;
            var isReadOnly = (bool)newValue;

            unitsInput.UnitsEntry.IsReadOnly = isReadOnly;
            if (isReadOnly)
            {
                unitsInput.UnitsEntry.TextColor = Color.Gray;
                unitsInput.UnitsLabel.TextColor = Color.Gray;
            }
            else
            {
                unitsInput.UnitsEntry.TextColor = Color.Black;
                unitsInput.UnitsLabel.TextColor = Color.Black;
            }
        }
    }
}
