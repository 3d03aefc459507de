/*
 * Pairs a NumericEntryWithNegative with a unit Label and exposes the pair through bindable
 * properties, in the same shape as UnitsInput. EntryValue and the inner field's Text mirror each
 * other: SetEntryValue pushes bound values in, and EntryPropertyChanged copies every Text change
 * back out, so TwoWay bindings see typed input. The handler-typed properties forward TextChanged
 * and Unfocused subscriptions onto the inner field, and EntryReadOnly locks the field and greys
 * both texts.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnitsInputWithNegative : Grid
    {
        /// <summary>
        /// Holds a handler delegate as a bindable value; only the change callback connects it to
        /// the inner field, so each newly assigned handler is added on top of those already
        /// attached.
        /// </summary>
        public static readonly BindableProperty EntryTextChangedProperty = BindableProperty.Create(
            propertyName: "EntryTextChanged",
            returnType: typeof(EventHandler<TextChangedEventArgs>),
            declaringType: typeof(UnitsInputWithNegative),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SetEntryTextChanged);

        /// <summary>
        /// Adding a handler stores it through SetValue, which triggers SetEntryTextChanged to do
        /// the actual subscription.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> EntryTextChanged
        {
            add => SetValue(EntryTextChangedProperty, value);
            remove { }
        }

        /// <summary>
        /// Subscribes the incoming delegate to the inner field's TextChanged and leaves any
        /// previously attached handler in place, since oldValue is not used.
        /// </summary>
        private static void SetEntryTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as UnitsInputWithNegative).UnitsEntry.TextChanged += newValue as EventHandler<TextChangedEventArgs>;
        }



        /// <summary>
        /// Same pattern as EntryTextChangedProperty, carrying a focus-lost handler.
        /// </summary>
        public static readonly BindableProperty EntryUnfocusedProperty = BindableProperty.Create(
            propertyName: "EntryUnfocused",
            returnType: typeof(EventHandler<FocusEventArgs>),
            declaringType: typeof(UnitsInputWithNegative),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SetEntryUnfocused);

        public event EventHandler<FocusEventArgs> EntryUnfocused
        {
            add => SetValue(EntryUnfocusedProperty, value);
            remove { }
        }

        /// <summary>
        /// Attaches the new handler to UnitsEntry.Unfocused; earlier ones remain subscribed.
        /// </summary>
        private static void SetEntryUnfocused(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as UnitsInputWithNegative).UnitsEntry.Unfocused += newValue as EventHandler<FocusEventArgs>;
        }



        /// <summary>
        /// TwoWay by default so that text typed into the field flows back to whatever is bound to
        /// EntryValue; null until a value is first set.
        /// </summary>
        public static readonly BindableProperty EntryValueProperty = BindableProperty.Create(
            propertyName: "EntryValue",
            returnType: typeof(string),
            declaringType: typeof(UnitsInputWithNegative),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: SetEntryValue);

        public string EntryValue
        {
            get => (string)GetValue(EntryValueProperty);
            set => SetValue(EntryValueProperty, value);
        }

        /// <summary>
        /// Writes the value into the inner field. The Text change this causes is echoed back by
        /// EntryPropertyChanged as the same string, which leaves EntryValue unchanged and stops the
        /// cycle.
        /// </summary>
        private static void SetEntryValue(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as UnitsInputWithNegative).UnitsEntry.Text = newValue as string;
        }

        /// <summary>
        /// UnitsEntry exists only after InitializeComponent, so the PropertyChanged subscription
        /// must come after it.
        /// </summary>
        public UnitsInputWithNegative()
        {
            InitializeComponent();
            UnitsEntry.PropertyChanged += EntryPropertyChanged;
        }




        /// <summary>
        /// Reacts only to Text changes. The cast to Entry holds as long as NumericEntryWithNegative
        /// derives from Entry; typing "-3" ends with EntryValue set to "-3".
        /// </summary>
        private void EntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                EntryValue = ((Entry)sender).Text;
            }
        }




        /// <summary>
        /// Unit text shown in the auto-width right column, drawn over the tail of the field because
        /// the field spans both columns.
        /// </summary>
        public static readonly BindableProperty EntryLabelProperty = BindableProperty.Create(
            propertyName: "EntryLabel",
            returnType: typeof(string),
            declaringType: typeof(UnitsInputWithNegative),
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
            (bindable as UnitsInputWithNegative).UnitsLabel.Text = newValue as string;
        }

        /// <summary>
        /// Placeholder shown by the inner field while its text is empty.
        /// </summary>
        public static readonly BindableProperty EntryPlaceholderProperty = BindableProperty.Create(
            propertyName: "EntryPlaceholder",
            returnType: typeof(string),
            declaringType: typeof(UnitsInputWithNegative),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SetEntryPlaceholder);

        public string EntryPlaceholder
        {
            get => (string)GetValue(EntryPlaceholderProperty);
            set => SetValue(EntryPlaceholderProperty, value);
        }

        private static void SetEntryPlaceholder(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as UnitsInputWithNegative).UnitsEntry.Placeholder = newValue as string;
        }

        public bool EntryReadOnly
        {
            get => (bool)GetValue(EntryReadOnlyProperty);
            set => SetValue(EntryReadOnlyProperty, value);
        }

        /// <summary>
        /// False by default; the callback fires only on a change, so the black colors set by
        /// SetReadOnly appear only after the value has been set at least once.
        /// </summary>
        public static readonly BindableProperty EntryReadOnlyProperty = BindableProperty.Create(
            propertyName: "EntryReadOnly",
            returnType: typeof(bool),
            declaringType: typeof(UnitsInputWithNegative),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: SetReadOnly);

        /// <summary>
        /// Makes the field read-only or editable and colors the field and unit Label together: gray
        /// when read-only, black when editable.
        /// </summary>
        private static void SetReadOnly(BindableObject bindable, object oldValue, object newValue)
        {
            var unitsInput = bindable as UnitsInputWithNegative;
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
