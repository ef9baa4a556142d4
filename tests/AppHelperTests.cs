/*
 * Tests AppHelper and SettingsContractHelper for activation, suspension and restore, navigation,
 * dispatching, view modes and settings-pane commands, all against a simulated window, application
 * and settings pane. The nested App hands each activation to AppHelper with StartPage as its start
 * page, and its module initializer creates it before AppHelperBase.Instance is first read. Both
 * test classes share Window.Current, App.Running, the helper singleton and the saved state file,
 * so the "App" collection keeps them from running in parallel. Most tests call Launch first, and
 * tests that resize the window call RestoreWindow afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.ApplicationSettings;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows8Accelerator.Core.Xaml.Controls;
using Windows8Accelerator.Core.Xaml.Helpers;
using Windows8Accelerator.Core.Xaml.ViewModels;
using Xunit;

namespace Windows8Accelerator.Core.Xaml.Tests
{
    [Collection("App")]
    public class AppHelperTests
    {
        /// <summary>
        /// Records the navigation parameter it was shown with, so tests can check what AppHelper
        /// passed to the frame; OtherPage inherits this, so Shown can read either page.
        /// </summary>
        public class StartPage : Page
        {
            public object Parameter;
            protected override void OnNavigatedTo(NavigationEventArgs e) { Parameter = e.Parameter; }
        }

        public class OtherPage : StartPage { }

        /// <summary>
        /// Its constructor always throws, so AppHelper is handed a start page it cannot create.
        /// </summary>
        public class BrokenPage : Page
        {
            public BrokenPage() { throw new InvalidOperationException(); }
        }

        /// <summary>The app's part: it hands its activations to AppHelper with its start page.</summary>
        public class App : Application
        {
            public static App Running;

            /// <summary>Before anything uses AppHelperBase.Instance, so AppHelper listens to this app's Suspending.</summary>
            [ModuleInitializer]
            internal static void Start()
            {
                Running = new App();
                var helper = AppHelperBase.Instance;
            }

            public Task OnLaunched(LaunchActivatedEventArgs args, Func<SuperSplashPageViewModel, Task> loading = null)
            {
                return AppHelper.OnLaunched(args, typeof(StartPage), loading);
            }

            public Task OnSearchActivated(SearchActivatedEventArgs args) { return AppHelper.OnSearchActivated(args, typeof(StartPage)); }

            public Task OnActivated(IActivatedEventArgs args) { return AppHelper.OnActivated(args, typeof(StartPage)); }
        }

        /// <summary>
        /// The cast throws InvalidCastException when the current page is neither a StartPage nor an
        /// OtherPage, such as the splash page, so read it only when one of those is shown.
        /// </summary>
        internal static StartPage Shown { get { return (StartPage)AppHelper.CurrentPage; } }

        /// <summary>
        /// Clearing the content first makes AppHelper start from an empty window rather than the
        /// frame an earlier test left; previous defaults to NotRunning, a first launch.
        /// </summary>
        internal static Task Launch(string arguments, ApplicationExecutionState previous = ApplicationExecutionState.NotRunning)
        {
            Window.Current.Content = null;
            return App.Running.OnLaunched(new LaunchActivatedEventArgs(arguments, previous));
        }

        /// <summary>
        /// Puts the shared window back to 1366 by 768 full-screen landscape, the size the splash
        /// test's numbers start from, so a resize in one test does not carry into later ones.
        /// </summary>
        static void RestoreWindow() { Window.Current.SimulateResize(1366, 768, ApplicationViewState.FullScreenLandscape); }

        [Fact]
        public async Task LaunchShowsTheStartPageWithTheArgumentsInAFrameAndActivatesTheWindow()
        {
            int activations = 0;
            WindowActivatedEventHandler count = (s, e) => activations++;
            Window.Current.Activated += count;
            await Launch("x");
            // Removed before asserting, so Activated events raised by later tests do not add to
            // this counter.
            Window.Current.Activated -= count;

            var frame = Assert.IsType<Frame>(Window.Current.Content);
            Assert.Equal("x", Assert.IsType<StartPage>(frame.Content).Parameter);
            Assert.Equal(1, activations);
        }

        [Fact]
        public async Task SearchActivationPassesTheQueryText()
        {
            Window.Current.Content = null;
            await App.Running.OnSearchActivated(new SearchActivatedEventArgs("cats", ApplicationExecutionState.NotRunning));
            Assert.Equal("cats", Shown.Parameter);
        }

        [Fact]
        public async Task OtherActivationPassesNoParameter()
        {
            Window.Current.Content = null;
            // A launch event sent through the general OnActivated path has no arguments forwarded,
            // so the start page's parameter is null even though the event carries "x".
            await App.Running.OnActivated(new LaunchActivatedEventArgs("x", ApplicationExecutionState.NotRunning));
            Assert.IsType<StartPage>(AppHelper.CurrentPage);
            Assert.Null(Shown.Parameter);
        }

        [Fact]
        public async Task ActivationWhileRunningOnlyActivatesTheWindow()
        {
            await Launch("x");
            var frame = AppHelper.Frame;
            var page = Shown;
            int activations = 0;
            WindowActivatedEventHandler count = (s, e) => activations++;
            Window.Current.Activated += count;
            // With Running as the previous state, AppHelper must keep the existing frame and page,
            // ignore the new "y" arguments and activate the window only once more.
            await App.Running.OnLaunched(new LaunchActivatedEventArgs("y", ApplicationExecutionState.Running));
            Window.Current.Activated -= count;

            Assert.Same(frame, Window.Current.Content);
            Assert.Same(page, AppHelper.CurrentPage);
            Assert.Equal("x", page.Parameter);
            Assert.Equal(1, activations);
        }

        [Fact]
        public async Task StartPageThatCannotBeCreatedEndsInAnException()
        {
            Window.Current.Content = null;
            // Assert.ThrowsAsync matches the exact type, so AppHelper must surface a plain
            // Exception with this message, not the InvalidOperationException thrown by
            // BrokenPage's constructor.
            var error = await Assert.ThrowsAsync<Exception>(() =>
                AppHelper.OnLaunched(new LaunchActivatedEventArgs("x", ApplicationExecutionState.NotRunning), typeof(BrokenPage)));
            Assert.Equal("Failed to create initial page", error.Message);
        }

        [Fact]
        public async Task SplashHoldsTheImagePlaceUntilLoadedThenShowsTheStartPage()
        {
            Window.Current.Content = null;
            var loading = new TaskCompletionSource<bool>();
            SuperSplashPageViewModel loadedWith = null;
            var args = new LaunchActivatedEventArgs("x", ApplicationExecutionState.NotRunning);
            // The loading callback returns a task that stays unfinished until SetResult below, so
            // OnLaunched completes while the splash page is still shown, and the start page has to
            // wait for that task.
            await App.Running.OnLaunched(args, vm => { loadedWith = vm; return loading.Task; });

            var splash = Assert.IsType<SuperSplashPage>(AppHelper.CurrentPage);
            Assert.Same(splash.ViewModel, loadedWith);
            Assert.Equal(args.SplashScreen.ImageLocation, splash.ViewModel.ImageLocation);
            var image = Tree.Find<Image>(splash);
            // Centered in the 1366 by 768 window: left (1366 - 620) / 2 = 373 and top (768 - 300)
            // / 2 = 234, with the image at 620 by 300.
            Assert.Equal(new[] { 373.0, 234, 620, 300 }, new[] { Canvas.GetLeft(image), Canvas.GetTop(image), image.Width, image.Height });

            // After a resize to 1024 wide, both the view model's image location and the Canvas
            // position follow: left (1024 - 620) / 2 = 202, while top stays 234 because the height
            // is unchanged.
            Window.Current.SimulateResize(1024, 768, ApplicationViewState.Filled);
            Assert.Equal(new Rect(202, 234, 620, 300), splash.ViewModel.ImageLocation);
            Assert.Equal(new[] { 202.0, 234 }, new[] { Canvas.GetLeft(image), Canvas.GetTop(image) });
            RestoreWindow();

            loading.SetResult(true);
            // The switch to the start page comes after the loading task completes, not within
            // SetResult, so the test waits until it is shown.
            await Tree.WaitUntil(() => AppHelper.CurrentPage is StartPage);
            Assert.Equal("x", Shown.Parameter);
        }

        [Fact]
        public async Task SuspendSavesThePageAndATerminatedLaunchShowsItAgain()
        {
            await Launch("x");
            // A fresh GUID keeps state saved by an earlier run from passing the check by chance.
            var parameter = Guid.NewGuid().ToString();
            await AppHelperBase.Instance.NavigateAsync(typeof(OtherPage), parameter);
            await App.Running.SimulateSuspendAsync();

            // ClosedByUser ignores the saved state and starts fresh at StartPage; only Terminated
            // restores it.
            await Launch("y", ApplicationExecutionState.ClosedByUser);
            Assert.IsType<StartPage>(AppHelper.CurrentPage);

            await Launch("y", ApplicationExecutionState.Terminated);
            Assert.IsType<OtherPage>(AppHelper.CurrentPage);
            Assert.Equal(parameter, Shown.Parameter);
            Assert.Same(AppHelper.CurrentPage, AppHelperBase.Instance.CurrentPage);

            // Suspending the restored session and restoring again gives the same parameter, so a
            // restored page is saved again just like a navigated one.
            await App.Running.SimulateSuspendAsync();
            await Launch("z", ApplicationExecutionState.Terminated);
            Assert.Equal(parameter, Shown.Parameter);
        }

        [Fact]
        public async Task TerminatedLaunchWithNothingSavedShowsTheStartPage()
        {
            // Deletes the saved-state file so the result does not depend on whether the suspend
            // test ran first; File.Delete does nothing when the file is missing.
            File.Delete(Path.Combine(ApplicationData.Current.LocalFolder.Path, "__appstate__.bin"));
            await Launch("x", ApplicationExecutionState.Terminated);
            Assert.IsType<StartPage>(AppHelper.CurrentPage);
            Assert.Equal("x", Shown.Parameter);
        }

        [Fact]
        public async Task NavigateForwardAndBack()
        {
            await Launch("x");
            var helper = AppHelperBase.Instance;
            // Right after a launch the start page is the only entry, so there is nothing to go
            // back to.
            Assert.False(helper.CanNavigateBack);

            await helper.NavigateAsync(typeof(OtherPage));
            Assert.IsType<OtherPage>(AppHelper.CurrentPage);
            Assert.Null(Shown.Parameter);
            await helper.NavigateAsync(typeof(OtherPage), "p");
            Assert.Equal("p", Shown.Parameter);
            Assert.Same(AppHelper.CurrentPage, helper.CurrentPage);
            Assert.True(helper.CanNavigateBack);

            // The two pushes of OtherPage are separate entries: going back from the one with "p"
            // lands on the first, parameterless one, and a second back returns to the start page
            // with its original "x".
            await helper.NavigateBack();
            Assert.Null(Shown.Parameter);
            await helper.NavigateBack();
            Assert.IsType<StartPage>(AppHelper.CurrentPage);
            Assert.Equal("x", Shown.Parameter);
            Assert.False(helper.CanNavigateBack);
        }

        [Fact]
        public async Task RunOnUIRunsTheActionOnTheWindowThread()
        {
            await Launch("x");
            bool onWindowThread = false;
            // HasThreadAccess is read inside the action, so it reports the thread the action ran
            // on.
            await AppHelper.RunOnUIAsync(() => onWindowThread = AppHelper.Dispatcher.HasThreadAccess, CoreDispatcherPriority.Normal);
            Assert.True(onWindowThread);
        }

        [Fact]
        public async Task RunOnUIFromTheWindowThreadRunsAtOnce()
        {
            await Launch("x");
            bool ran = false, ranAtOnce = false;
            await AppHelper.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                // The task is not awaited and ran is read on the next line, so ranAtOnce is true
                // only if RunOnUIAsync runs the action synchronously when already on the window's
                // thread, instead of queueing it behind the current dispatcher call.
                AppHelper.RunOnUIAsync(() => ran = true, CoreDispatcherPriority.Normal);
                ranAtOnce = ran;
            });
            Assert.True(ranAtOnce);
        }

        [Theory]
        [InlineData(ApplicationViewState.FullScreenLandscape, ApplicationViewMode.FullScreenView)]
        [InlineData(ApplicationViewState.Filled, ApplicationViewMode.FilledView)]
        [InlineData(ApplicationViewState.FullScreenPortrait, ApplicationViewMode.FullScreenPortraitView)]
        [InlineData(ApplicationViewState.Snapped, ApplicationViewMode.CompactView)]
        public void ViewModeFollowsTheViewState(ApplicationViewState state, ApplicationViewMode mode)
        {
            Window.Current.SimulateResize(1024, 768, state);
            // The mode is read first, then the window is restored, and only then is it asserted,
            // so a failing case still leaves the default window for later tests.
            var actual = AppHelperBase.Instance.ApplicationViewMode;
            RestoreWindow();
            Assert.Equal(mode, actual);
        }

        [Fact]
        public void TryUnsnapLeavesTheSnappedState()
        {
            // Snapped at 320 wide; the state is read right after TryUnsnap and before
            // RestoreWindow, which would set full-screen landscape anyway and hide a TryUnsnap
            // that did nothing.
            Window.Current.SimulateResize(320, 768, ApplicationViewState.Snapped);
            AppHelperBase.Instance.TryUnsnap();
            var state = ApplicationView.Value;
            RestoreWindow();
            Assert.Equal(ApplicationViewState.FullScreenLandscape, state);
        }
    }

    [Collection("App")]
    public class SettingsContractTests
    {
        /// <summary>
        /// Listed and Invoke both call SettingsPane.Show first, so each reading takes the commands
        /// offered for the page shown at that moment.
        /// </summary>
        static string[] Listed()
        {
            SettingsPane.Show();
            return SettingsPane.GetForCurrentView().ShownCommands.Select(c => c.Label).ToArray();
        }

        static void Invoke(string label)
        {
            SettingsPane.Show();
            var command = SettingsPane.GetForCurrentView().ShownCommands.Single(c => c.Label == label);
            // The command's handler is called directly, with the command itself as its argument.
            command.Invoked(command);
        }

        [Fact]
        public async Task PageCommandIsListedWhileThePageShowsOnly()
        {
            await AppHelperTests.Launch("x");
            // The false ties the command to this page only; after navigating to OtherPage it must
            // no longer be listed, even though RemoveSettingsCommand is never called.
            SettingsContractHelper.AddSettingsCommand("Page only", AppHelper.CurrentPage, false, () => { });
            Assert.Contains("Page only", Listed());

            await AppHelperBase.Instance.NavigateAsync(typeof(AppHelperTests.OtherPage));
            Assert.DoesNotContain("Page only", Listed());
        }

        [Fact]
        public async Task AllPagesCommandIsListedOnEveryPage()
        {
            await AppHelperTests.Launch("x");
            SettingsContractHelper.AddSettingsCommand("Everywhere", AppHelper.CurrentPage, true, () => { });
            var listed = new List<string[]> { Listed() };
            await AppHelperBase.Instance.NavigateAsync(typeof(AppHelperTests.OtherPage));
            listed.Add(Listed());
            await AppHelperBase.Instance.NavigateBack();
            listed.Add(Listed());
            // Removed before the assertion, so a failure does not leave an all-pages command
            // listed in later tests; the per-list count of exactly one catches a command added
            // again on each navigation.
            SettingsContractHelper.RemoveSettingsCommand("Everywhere", AppHelper.CurrentPage);

            Assert.All(listed, labels => Assert.Equal(1, labels.Count(l => l == "Everywhere")));
        }

        [Fact]
        public async Task TitleOfBothAPageAndAnAllPagesCommandIsListedOnceForThePage()
        {
            await AppHelperTests.Launch("x");
            var page = AppHelper.CurrentPage;
            string ran = null;
            SettingsContractHelper.AddSettingsCommand("Help", page, false, () => ran = "page");
            // The same label is registered for the page and for all pages: the pane must show a
            // single Help entry, and invoking it runs the page's action.
            SettingsContractHelper.AddSettingsCommand("Help", page, true, () => ran = "all");
            SettingsPane.Show();
            var help = SettingsPane.GetForCurrentView().ShownCommands.Where(c => c.Label == "Help").ToList();
            SettingsContractHelper.RemoveSettingsCommand("Help", page);

            Assert.Single(help);
            help[0].Invoked(help[0]);
            Assert.Equal("page", ran);
        }

        [Fact]
        public async Task SettingsLinkLaunchesItsAddress()
        {
            await AppHelperTests.Launch("x");
            // A fresh GUID in the address keeps a URI launched by another test from satisfying
            // Contains.
            var uri = new Uri("http://example.com/privacy/" + Guid.NewGuid().ToString("N"));
            SettingsContractHelper.AddSettingsLink("Privacy", AppHelper.CurrentPage, false, uri);
            Invoke("Privacy");
            Assert.Contains(uri, Windows.System.Launcher.LaunchedUris);
        }

        [Fact]
        public async Task RemovedCommandsAreNotListed()
        {
            await AppHelperTests.Launch("x");
            var page = AppHelper.CurrentPage;
            SettingsContractHelper.AddSettingsCommand("Mine", page, false, () => { });
            SettingsContractHelper.AddSettingsCommand("Shared", page, true, () => { });
            SettingsContractHelper.AddSettingsCommand("Kept", page, false, () => { });
            // A null page with true registers a command tied to no page; it is removed by passing
            // null again, which must drop it from the list while Kept stays.
            SettingsContractHelper.AddSettingsCommand("Pageless", null, true, () => { });
            Assert.Contains("Pageless", Listed());
            SettingsContractHelper.RemoveSettingsCommand("Mine", page);
            SettingsContractHelper.RemoveSettingsCommand("Shared", page);
            SettingsContractHelper.RemoveSettingsCommand("Pageless", null);
            var listed = Listed();
            Assert.Contains("Kept", listed);
            Assert.DoesNotContain("Mine", listed);
            Assert.DoesNotContain("Shared", listed);
            Assert.DoesNotContain("Pageless", listed);
        }

        [Fact]
        public async Task InvokingACommandRunsItsAction()
        {
            await AppHelperTests.Launch("x");
            bool ran = false;
            SettingsContractHelper.AddSettingsCommand("Run", AppHelper.CurrentPage, false, () => ran = true);
            Invoke("Run");
            Assert.True(ran);
        }
    }
}
