/*
 * Shows a view built from a data template, choosing it by precedence: when both
 * ItemTemplateSelector and ItemBindableSelectorObject are set, the selector picks the template for
 * that object; otherwise ItemTemplate is used; with neither, the content is cleared. All three
 * bindable properties register change callbacks that call SetContentView, so a change to any of
 * them rebuilds Content from scratch instead of patching the existing view.
 */
using Microsoft.Maui.Controls.Xaml;

namespace ObveDex.Maui.Controls
{
    public class ContentTemplateView : ContentView
    {
        /// <summary>
        /// Used only when the selector and selector object are not both set, so a non-null
        /// ItemTemplate is ignored while the selector pair is active.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
           propertyName: nameof(ItemTemplate),
           returnType: typeof(DataTemplate),
           declaringType: typeof(ContentPresenter),
           propertyChanged: OnItemTemplateChanged,
           defaultBindingMode: BindingMode.TwoWay);

        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ItemTemplateProperty);
            }
            set
            {
                if (Equals(ItemTemplate, value))
                {
                    return;
                }
                SetValue(ItemTemplateProperty, value);
                OnPropertyChanged(nameof(ItemTemplate));
            }
        }

        /// <summary>
        /// Shares OnItemTemplateChanged with ItemTemplate, but it only takes effect once
        /// ItemBindableSelectorObject is also non-null; until then SetContentView falls through to
        /// ItemTemplate.
        /// </summary>
        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.Create(
           propertyName: nameof(ItemTemplateSelector),
           returnType: typeof(DataTemplateSelector),
           declaringType: typeof(ContentPresenter),
           propertyChanged: OnItemTemplateChanged,
           defaultBindingMode: BindingMode.TwoWay);

        public DataTemplateSelector ItemTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty);
            }
            set
            {
                if (Equals(ItemTemplateSelector, value))
                {
                    return;
                }
                SetValue(ItemTemplateSelectorProperty, value);
                OnPropertyChanged(nameof(ItemTemplateSelector));
            }
        }

        /// <summary>
        /// The object handed to SelectTemplate; changing it re-runs selection, so a different
        /// object can produce a different template and a fresh view.
        /// </summary>
        public static readonly BindableProperty ItemBindableSelectorObjectProperty = BindableProperty.Create(
           propertyName: nameof(ItemBindableSelectorObject),
           returnType: typeof(object),
           declaringType: typeof(ContentPresenter),
           propertyChanged: ItemBindableSelectorObjectChanged,
           defaultBindingMode: BindingMode.TwoWay);

        public object ItemBindableSelectorObject
        {
            get
            {
                return GetValue(ItemBindableSelectorObjectProperty);
            }
            set
            {
                if (Equals(ItemBindableSelectorObject, value))
                {
                    return;
                }
                SetValue(ItemBindableSelectorObjectProperty, value);
                OnPropertyChanged(nameof(ItemBindableSelectorObject));
            }
        }

        private static void ItemBindableSelectorObjectChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not ContentTemplateView itemBindableSelectorControl)
            { return; }
            itemBindableSelectorControl.SetContentView();
        }

        private static void OnItemTemplateChanged(BindableObject bindable, object oldvalue, object newvalue)
        {

            if (bindable is not ContentTemplateView itemBindableSelectorControl)
            { return; }
            itemBindableSelectorControl.SetContentView();

        }

        /// <summary>
        /// Public, so callers can force a rebuild. Every call creates a new view instance and
        /// replaces Content, dropping the previous view and any state it held.
        /// </summary>
        public void SetContentView()
        {
            if (ItemTemplateSelector != null && ItemBindableSelectorObject != null)
            {
                var dataTemplate = ItemTemplateSelector.SelectTemplate(ItemBindableSelectorObject, this);
                // A selector that returns null clears the content; it does not fall back to
                // ItemTemplate.
                if (dataTemplate == null) { Content = null; return; }

                // The cast requires the template's root to be a View; a template whose root is not
                // a View throws InvalidCastException here.
                View content = (View)dataTemplate.CreateContent();
                Content = content;

            }
            else if (ItemTemplate != null)
            {
                View content = (View)ItemTemplate.CreateContent();
                Content = content;

            }
            else
            {
                Content = null;
            }
        }
    }
}
