/*
 * Builds a splash page whose content control receives the view model only after PreLoadAsync
 * finishes, then runs the view model's full load once the page loads and passes window resizes to
 * it.
 */
using System;
using System.Threading.Tasks;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows8Accelerator.Core.Xaml.ViewModels;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    public class SuperSplashPageContent : ContentControl
    {
        public SuperSplashPageContent()
        {
            this.DefaultStyleKey = typeof(SuperSplashPageContent);
        }
    }
    public class SuperSplashPage : Page
    {
        public SuperSplashPage(SuperSplashPageViewModel viewModel)
        {
            _ViewModel = viewModel;

            PageContent = new SuperSplashPageContent();
            this.Content = PageContent;

            Loaded += SuperSplashPage_Loaded;
            // Nothing here unsubscribes, so resize notifications keep reaching the view model
            // whenever the window raises them.
            Window.Current.SizeChanged += WindowSizeChanged;
        }

        public SuperSplashPageViewModel ViewModel
        {
            get
            {
                return _ViewModel;
            }
        }

        async private void SuperSplashPage_Loaded(object sender, RoutedEventArgs e)
        {
            await ViewModel.LoadAsync();
        }
        private void WindowSizeChanged(object sender, WindowSizeChangedEventArgs e)
        {
            this.ViewModel.OnWindowSizeChanged();
        }
        private SuperSplashPageViewModel _ViewModel;

        private SuperSplashPageContent PageContent;

        public async Task PreLoadAsync()
        {
            await ViewModel.PreLoadAsync();

            // Content is assigned only after preloading, so bindings never see an unprepared view
            // model.
            this.PageContent.Content = this.ViewModel;
        }
    }
}
