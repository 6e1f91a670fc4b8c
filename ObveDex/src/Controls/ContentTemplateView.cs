/*
 * Shows a view built from a template: when both a template selector and an object for it are set,
 * the selector picks the template for that object; otherwise the fixed template is used, and with
 * neither the content is cleared. A change to any of the three bindable properties runs a static
 * callback that calls SetContentView, so each change replaces the previous view with a newly
 * created one.
 */
using Xamarin.Forms;

namespace ObveDex.Controls
{
    public class ContentTemplateView : ContentView
    {
        #region ItemTemplate (BindableProperty)
        /// <summary>
        /// Shares OnItemTemplateChanged with the selector property, so a change to either one
        /// rebuilds the content.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
             BindableProperty.Create(nameof(ItemTemplate),
                                     typeof(DataTemplate),
                                     typeof(ContentPresenter),
                                     default(DataTemplate),
                                     BindingMode.TwoWay,
                                     null,
                                     OnItemTemplateChanged);

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set
            {
                // Returns early on an equal value, so the extra change notification is not raised.
                if (Equals(ItemTemplate, value))
                    return;

                SetValue(ItemTemplateProperty, value);
                OnPropertyChanged(nameof(ItemTemplate));
            }
        }


        #endregion

        #region ItemTemplateSelector (BindableProperty)
        public static readonly BindableProperty ItemTemplateSelectorProperty =
            BindableProperty.Create(nameof(ItemTemplateSelector),
                                    typeof(DataTemplateSelector),
                                    typeof(ContentPresenter),
                                    default(DataTemplateSelector),
                                    BindingMode.TwoWay,
                                    null,
                                    OnItemTemplateChanged);


        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set
            {
                if (Equals(ItemTemplateSelector, value))
                    return;

                SetValue(ItemTemplateSelectorProperty, value);
                OnPropertyChanged(nameof(ItemTemplateSelector));
            }
        }
        #endregion

        #region ItemBindableSelectorObject (BindableProperty)
        /// <summary>
        /// Object handed to the selector; while it is null the selector is ignored and ItemTemplate
        /// is used.
        /// </summary>
        public static readonly BindableProperty ItemBindableSelectorObjectProperty =
            BindableProperty.Create(nameof(ItemBindableSelectorObject),
                                    typeof(object),
                                    typeof(ContentPresenter),
                                    default(object),
                                    BindingMode.TwoWay,
                                    null,
                                    ItemBindableSelectorObjectChanged);


        public object ItemBindableSelectorObject
        {
            get { return GetValue(ItemBindableSelectorObjectProperty); }
            set
            {
                if (Equals(ItemBindableSelectorObject, value))
                    return;

                SetValue(ItemBindableSelectorObjectProperty, value);
                OnPropertyChanged(nameof(ItemBindableSelectorObject));
            }
        }

        static void ItemBindableSelectorObjectChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callbacks are static, so the instance is recovered by a type test, and any other
            // bindable is ignored.
            if (!(bindable is ContentTemplateView contentPresenter))
            {
                return;
            }

            contentPresenter.SetContentView();
        }
        #endregion

        static void OnItemTemplateChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is ContentTemplateView contentPresenter))
            {
                return;
            }

            contentPresenter.SetContentView();
        }





        /// <summary>
        /// Public so callers can force a rebuild, and each call creates a new view, discarding the
        /// current content. Example: selector set, selector object null, ItemTemplate set, so the
        /// first branch is skipped and the content comes from ItemTemplate.
        /// </summary>
        public void SetContentView()
        {
            if (ItemTemplateSelector != null && ItemBindableSelectorObject != null)
            {
                var viewData = ItemTemplateSelector.SelectTemplate(ItemBindableSelectorObject, this);
                // A selector that returns null clears the content and does not fall back to
                // ItemTemplate.
                if (viewData == null)
                {
                    Content = null;
                }
                else
                {
                    // The cast throws if the selected template's content is not a View.
                    var selectorView = (View)viewData.CreateContent();
                    Content = selectorView;
                }


            }
            else if (ItemTemplate != null)
            {

                var newView = (View)ItemTemplate.CreateContent();
                Content = newView;
            }
            else
            {
                // Neither source is available, so any previous view is removed.
                Content = null;
            }
        }
    }
}
