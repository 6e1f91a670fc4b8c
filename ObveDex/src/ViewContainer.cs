/*
 * Maps view-model types to page types and builds pages on demand. Each page gets its view model
 * bound and gets appearing and disappearing callbacks, which also log page views to analytics
 * through the service container. A page type must be registered with Register before CreatePage is
 * called for its view model.
 */
using System;
using System.Collections.Generic;
using ObveDex.Analytics;
using ObveDex.ViewModels;
using Xamarin.Forms;
using ObveDex.Core;

namespace ObveDex
{
    public class ViewContainer
    {
        IDictionary<Type, Type> map;

        static readonly Lazy<ViewContainer> implementation = new Lazy<ViewContainer>(() => CreateContainer(), true);

        public static ViewContainer Current
        {
            get
            {
                var ret = implementation.Value;
                if (ret == null)
                {
                    throw new InvalidOperationException();
                }
                return ret;
            }
        }

        static ViewContainer CreateContainer()
        {
            var container = new ViewContainer
            {
                map = new Dictionary<Type, Type>()
            };
            return container;
        }

        public void Register<TViewModel, TView>() where TViewModel : BaseViewModel where TView : Page, new()
        {
            if (map == null)
            {
                throw new Exception("Error! ViewFactory is not initialized.");
            }
            // Registering the same view model again replaces the earlier page type.
            map[typeof(TViewModel)] = typeof(TView);
        }

        public Page CreatePage<TViewModel>() where TViewModel : BaseViewModel, new()
        {
            TViewModel viewModel = new TViewModel();
            return CreatePage(viewModel);
        }

        public Page CreatePage<TViewModel>(TViewModel viewModel) where TViewModel : BaseViewModel
        {
            if (map == null)
            {
                throw new Exception("Error! ViewFactory is not initialized.");
            }

            // Throws KeyNotFoundException when the view model type was never registered.
            Type viewType = map[typeof(TViewModel)];
            var page = (Page)Activator.CreateInstance(viewType);
            
            // Initialization runs before the page is bound and before it first appears.
            viewModel.OnInitialize();
            viewModel.OnPageCreated(page);

            EventHandler Appearingf = null;
            EventHandler Disappearingf = null;
            // The handlers trade places on each event: after Appearing only Disappearing is
            // attached, and after Disappearing only Appearing is attached. The view model
            // therefore gets strictly alternating calls, and a repeated Appearing is ignored.
            Appearingf = (sender, eventArgs) =>
            {
                // An analytics failure is printed and swallowed, so the page still appears.
                try
                {
                    ComponentContainer.Current.Resolve<IFirebaseAnalyticsService>().LogEvent(page);
                }
                catch (Exception e)
                {
                    e.Print();
                }
                if(viewModel is OperatingInformationViewModel)
                    viewModel.Appearing(true);
                else
                    viewModel.Appearing();
                page.Disappearing += Disappearingf;
                page.Appearing -= Appearingf;
            };
            Disappearingf = (sender, eventArgs) =>
            {
                viewModel.Disappearing();
                page.Appearing += Appearingf;
                page.Disappearing -= Disappearingf;
            };

            page.Appearing += Appearingf;

            // The view model navigates through the page's own navigation stack.
            viewModel.Navigation = page.Navigation;
            page.BindingContext = viewModel;
            
            return page;
        }
    }
}
