using Windows8Accelerator.Core.Xaml.ViewModels;
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public class AppHelper : AppHelperBase
    {
        private static CoreDispatcher _Dispatcher;

        public static async Task RunOnUIAsync(Action action, CoreDispatcherPriority priority = CoreDispatcherPriority.Low)
        {
            // On the UI thread the action runs synchronously and the returned task is already
            // finished; otherwise it is queued at the given priority.
            if (AppHelper.Dispatcher.HasThreadAccess)
            {
                action();
            }
            else
            {
                await AppHelper.Dispatcher.RunAsync(priority, new DispatchedHandler(delegate
                {
                    action();
                }));
            }
        }

        public static CoreDispatcher Dispatcher { get { return _Dispatcher; } }

        #region Overrides

        public override void RunOnUIAsync(Action action)
        {
            // The returned task is not awaited, so callers of this override cannot observe
            // completion or exceptions.
            AppHelper.RunOnUIAsync(action, CoreDispatcherPriority.Low);
        }

        public override async Task NavigateAsync(Type pageType)
        {
            AppHelper.Frame.Navigate(pageType);
        }

        public override async Task NavigateAsync(Type pageType, object parameter)
        {
            AppHelper.Frame.Navigate(pageType, parameter);
        }

        public override void TryUnsnap()
        {
            // Unsnapping is only attempted from the snapped state; other states are left
            // unchanged.
            if (ApplicationView.Value == ApplicationViewState.Snapped)
                ApplicationView.TryUnsnap();
        }

        public override ApplicationViewMode ApplicationViewMode
        {
            get
            {
                switch (ApplicationView.Value)
                {
                    case ApplicationViewState.Filled:
                        return ApplicationViewMode.FilledView;
                    case ApplicationViewState.FullScreenLandscape:
                        return ApplicationViewMode.FullScreenView;
                    case ApplicationViewState.FullScreenPortrait:
                        return ApplicationViewMode.FullScreenPortraitView;
                    case ApplicationViewState.Snapped:
                        return ApplicationViewMode.CompactView;
                }
                // Any view state not listed here, including future values, is reported as full
                // screen.
                return ApplicationViewMode.FullScreenView;
            }
        }

        protected override void InternalInitialize()
        {
            Application.Current.Suspending += Current_Suspending;
        }

        public override async Task NavigateBack()
        {
            AppHelper.Frame.GoBack();
        }

        public override bool CanNavigateBack { get { return AppHelper.Frame.CanGoBack; } }

        /// <summary>
        /// Null until InitializeApp has set the window content, or if the content is something
        /// other than a Frame.
        /// </summary>
        public static Frame Frame { get { return Window.Current.Content as Frame; } }

        /// <summary>
        /// Null when there is no Frame yet or when the Frame's content is not a Page, such as
        /// before the first navigation.
        /// </summary>
        public new static Page CurrentPage { get { if (AppHelper.Frame == null) { return null; } return AppHelper.Frame.Content as Page; } }

        private async void Current_Suspending(object sender, SuspendingEventArgs e)
        {
            //Save the app state.

            SuspendingDeferral deferral = e.SuspendingOperation.GetDeferral();
            // The deferral holds suspension open until the saved state is written; completing it
            // before the await would let the app suspend mid-save.
            await this.SaveStateAsync();

            deferral.Complete();
        }

        /// <summary>
        /// Invoked when the application is launched through the Search charm.
        /// </summary>
        /// <param name="args">The details about the Search event.</param>
        public static async Task OnSearchActivated(SearchActivatedEventArgs args, Type defaultStartPageType)
        {
            // The search query text becomes the start page's navigation parameter.
            await AppHelper.GetInstance().InitializeApp(args, defaultStartPageType, args.QueryText);
        }

        /// <summary>
        /// Invoked when the application is activated. Should be used to restore state
        /// from a prior termination and to display the start-up page or additional
        /// secondary content.
        /// </summary>
        /// <param name="args">Details about the activation method.</param>
        public static async Task OnActivated(IActivatedEventArgs args, Type defaultStartPageType)
        {
            await AppHelper.GetInstance().InitializeApp(args, defaultStartPageType, null);
        }

        /// <summary>
        /// Invoked when the application is launched normally by the end user.
        /// Other entry points will be used when the application is launched to
        /// open a specific file, to display search results, and so forth.
        /// </summary>
        /// <param name="args">Details about the launch request and process.</param>
        public static async Task OnLaunched(LaunchActivatedEventArgs args, Type defaultStartPageType, Func<SuperSplashPageViewModel, Task> extendedSplashLoadingFunction = null)
        {
            // The launch arguments string becomes the navigation parameter, and the splash
            // function is passed on only on this path.
            await AppHelper.GetInstance().InitializeApp(args, defaultStartPageType, args.Arguments, extendedSplashLoadingFunction);
        }

        private static AppHelper GetInstance()
        {
            // Null if the registered base instance is not an AppHelper, in which case the
            // activation entry points throw.
            return AppHelperBase.Instance as AppHelper;
        }

        private void Frame_Navigated(object sender, NavigationEventArgs e)
        {
            // The navigation mode is passed to the base as text, for example "New" or "Back".
            base.Frame_Navigated(e.NavigationMode.ToString(), e.Content, e.Parameter);
        }

        private async Task InitializeApp(IActivatedEventArgs args, Type defaultStartPageType, object parameter, Func<SuperSplashPageViewModel, Task> extendedSplashLoadingFunction = null)
        {
            // The dispatcher is captured on every activation, so RunOnUIAsync and Dispatcher stay
            // null until the first InitializeApp call.
            AppHelper._Dispatcher = CoreWindow.GetForCurrentThread().Dispatcher;


            // Do not repeat app initialization when already running, just ensure that
            // the window is active
            if (AppHelper.Frame == null)
            {
                // Create a Frame to act as the navigation context and navigate to the first page
                Window.Current.Content = new Frame();
                AppHelper.Frame.Navigated += Frame_Navigated;

                //Load the app state if it wasn't already running.
                if (args.PreviousExecutionState == ApplicationExecutionState.Terminated)
                {
                    await AppHelperBase.Instance.LoadStateAsync();
                }
            }
            // Content is non-null when the app was already running, so repeat activations only
            // reactivate the window and never navigate again.
            if (AppHelper.Frame.Content == null)
            {
                if (extendedSplashLoadingFunction != null)
                {
                    // The splash page takes over choosing the start page: it receives the splash
                    // image location, the activation parameter, the loading function and
                    // defaultStartPageType.
                    var extendedSplash = new Controls.SuperSplashPage(new SuperSplashPageViewModel(args.SplashScreen.ImageLocation, parameter, extendedSplashLoadingFunction, defaultStartPageType));

                    // First, pre-load our resources
                    await extendedSplash.PreLoadAsync();

                    // Activate the extended splash page
                    AppHelper.Frame.Content = extendedSplash;
                }
                else
                {
                    // When the navigation stack isn't restored navigate to the first page,
                    // configuring the new page by passing required information as a navigation
                    // parameter
                    if (!AppHelper.Frame.Navigate(defaultStartPageType, parameter))
                    {
                        // Navigate returns false rather than throwing when the page cannot be
                        // created.
                        throw new Exception("Failed to create initial page");
                    }
                }
            }

            // Handle window activation
            Window.Current.Activate();
        }

        #endregion
    }
}
