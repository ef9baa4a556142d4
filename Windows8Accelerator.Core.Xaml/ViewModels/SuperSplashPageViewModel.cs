using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows8Accelerator.Core.Xaml.Helpers;

namespace Windows8Accelerator.Core.Xaml.ViewModels
{
    /// <summary>
    /// Drives the extended splash page: keeps the splash image where the system splash screen
    /// shows it, runs the loading function, then navigates to the start page.
    /// </summary>
    public class SuperSplashPageViewModel : INotifyPropertyChanged
    {
        private Rect _SplashImageLocation;
        private Func<SuperSplashPageViewModel, Task> _LoadingFunction;
        private Type _DefaultStartPageType;
        private Rect _ImageLocation;

        public SuperSplashPageViewModel(Rect splashImageLocation, object parameter, Func<SuperSplashPageViewModel, Task> loadingFunction, Type defaultStartPageType)
        {
            _SplashImageLocation = splashImageLocation;
            Parameter = parameter;
            _LoadingFunction = loadingFunction;
            _DefaultStartPageType = defaultStartPageType;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The activation parameter, passed on to the start page.
        /// </summary>
        public object Parameter { get; private set; }

        public Rect ImageLocation
        {
            get { return _ImageLocation; }
            set
            {
                _ImageLocation = value;
                OnPropertyChanged("ImageLocation");
            }
        }

        public async Task PreLoadAsync()
        {
            ImageLocation = _SplashImageLocation;
        }

        public async Task LoadAsync()
        {
            if (_LoadingFunction != null)
                await _LoadingFunction(this);

            await AppHelperBase.Instance.NavigateAsync(_DefaultStartPageType, Parameter);
        }

        /// <summary>
        /// The system splash screen keeps its image centred, so the image is centred again in the
        /// new window size.
        /// </summary>
        public void OnWindowSizeChanged()
        {
            var bounds = Window.Current.Bounds;
            var width = _SplashImageLocation.Width;
            var height = _SplashImageLocation.Height;

            ImageLocation = new Rect((bounds.Width - width) / 2, (bounds.Height - height) / 2, width, height);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
