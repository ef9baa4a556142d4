// Stand-in for the Windows Runtime (Windows.ApplicationModel, Activation, ApplicationSettings, Popups,
// Windows.System.Launcher, Windows.Data.Html): app life cycle, activation arguments and the system services the
// library calls. The settings pane and the launcher are services that cannot be had here: plain stand-ins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Popups;

namespace Windows.ApplicationModel
{
    public static class DesignMode
    {
        public static bool DesignModeEnabled { get { return false; } }
    }

    public sealed class Package
    {
        static readonly Package _Current = new Package();
        public static Package Current { get { return _Current; } }

        /// <summary>The program's folder.</summary>
        public StorageFolder InstalledLocation { get { return new StorageFolder(AppContext.BaseDirectory); } }
    }

    public sealed class SuspendingDeferral
    {
        readonly SuspendingOperation _Operation;
        internal SuspendingDeferral(SuspendingOperation operation) { _Operation = operation; }
        public void Complete() { _Operation.DeferralCompleted(); }
    }

    /// <summary>Completes once every deferral taken from it is completed.</summary>
    public sealed class SuspendingOperation
    {
        readonly TaskCompletionSource<object> _Done = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
        int _Pending = 1;

        public SuspendingDeferral GetDeferral()
        {
            Interlocked.Increment(ref _Pending);
            return new SuspendingDeferral(this);
        }

        internal void DeferralCompleted()
        {
            if (Interlocked.Decrement(ref _Pending) == 0) _Done.TrySetResult(null);
        }

        internal Task Completion
        {
            get { DeferralCompleted(); return _Done.Task; }
        }
    }

    public sealed class SuspendingEventArgs
    {
        internal SuspendingEventArgs(SuspendingOperation operation) { SuspendingOperation = operation; }
        public SuspendingOperation SuspendingOperation { get; private set; }
    }
}

namespace Windows.ApplicationModel.Activation
{
    public enum ApplicationExecutionState { NotRunning, Running, Suspended, Terminated, ClosedByUser }

    public sealed class SplashScreen
    {
        internal SplashScreen(Rect imageLocation) { ImageLocation = imageLocation; }
        public Rect ImageLocation { get; private set; }

        /// <summary>The system's splash image: 620 by 300, centred in the window.</summary>
        internal static SplashScreen Centred()
        {
            var bounds = Windows.UI.Xaml.Window.Current.Bounds;
            return new SplashScreen(new Rect((bounds.Width - 620) / 2, (bounds.Height - 300) / 2, 620, 300));
        }
    }

    public interface IActivatedEventArgs
    {
        ApplicationExecutionState PreviousExecutionState { get; }
        SplashScreen SplashScreen { get; }
    }

    public sealed class LaunchActivatedEventArgs : IActivatedEventArgs
    {
        /// <summary>Stand-in's own: what the system hands the app when the user starts it.</summary>
        public LaunchActivatedEventArgs(string arguments, ApplicationExecutionState previousExecutionState)
        {
            Arguments = arguments;
            PreviousExecutionState = previousExecutionState;
            SplashScreen = SplashScreen.Centred();
        }
        public string Arguments { get; private set; }
        public ApplicationExecutionState PreviousExecutionState { get; private set; }
        public SplashScreen SplashScreen { get; private set; }
    }

    public sealed class SearchActivatedEventArgs : IActivatedEventArgs
    {
        /// <summary>Stand-in's own: what the system hands the app when the user searches it from the Search charm.</summary>
        public SearchActivatedEventArgs(string queryText, ApplicationExecutionState previousExecutionState)
        {
            QueryText = queryText;
            PreviousExecutionState = previousExecutionState;
            SplashScreen = SplashScreen.Centred();
        }
        public string QueryText { get; private set; }
        public ApplicationExecutionState PreviousExecutionState { get; private set; }
        public SplashScreen SplashScreen { get; private set; }
    }
}

namespace Windows.UI.Popups
{
    public delegate void UICommandInvokedHandler(IUICommand command);

    public interface IUICommand
    {
        object Id { get; set; }
        UICommandInvokedHandler Invoked { get; set; }
        string Label { get; set; }
    }
}

namespace Windows.UI.ApplicationSettings
{
    public sealed class SettingsCommand : IUICommand
    {
        public SettingsCommand(object settingsCommandId, string label, UICommandInvokedHandler handler)
        {
            Id = settingsCommandId; Label = label; Invoked = handler;
        }
        public object Id { get; set; }
        public UICommandInvokedHandler Invoked { get; set; }
        public string Label { get; set; }
    }

    public sealed class SettingsPaneCommandsRequest
    {
        internal SettingsPaneCommandsRequest() { ApplicationCommands = new List<SettingsCommand>(); }
        public IList<SettingsCommand> ApplicationCommands { get; private set; }
    }

    public sealed class SettingsPaneCommandsRequestedEventArgs
    {
        internal SettingsPaneCommandsRequestedEventArgs() { Request = new SettingsPaneCommandsRequest(); }
        public SettingsPaneCommandsRequest Request { get; private set; }
    }

    /// <summary>The Settings charm's pane: Show asks the app for its commands, as opening the charm does.</summary>
    public sealed class SettingsPane
    {
        static readonly SettingsPane _Current = new SettingsPane();

        public static SettingsPane GetForCurrentView() { return _Current; }

        public event TypedEventHandler<SettingsPane, SettingsPaneCommandsRequestedEventArgs> CommandsRequested;

        /// <summary>Stand-in's own: the commands the pane listed when it was last shown.</summary>
        public IList<SettingsCommand> ShownCommands { get; private set; }

        public static void Show()
        {
            var args = new SettingsPaneCommandsRequestedEventArgs();
            var handler = _Current.CommandsRequested;
            if (handler != null) handler(_Current, args);
            _Current.ShownCommands = args.Request.ApplicationCommands.ToList();
        }
    }
}

namespace Windows.System
{
    /// <summary>There is no browser here: the launcher records each address and reports success.</summary>
    public static class Launcher
    {
        static readonly List<Uri> _LaunchedUris = new List<Uri>();

        /// <summary>Stand-in's own: the addresses launched so far.</summary>
        public static IReadOnlyList<Uri> LaunchedUris { get { lock (_LaunchedUris) return _LaunchedUris.ToList(); } }

        public static Task<bool> LaunchUriAsync(Uri uri)
        {
            lock (_LaunchedUris) _LaunchedUris.Add(uri);
            return Task.FromResult(true);
        }
    }
}

namespace Windows.Data.Html
{
    public static class HtmlUtilities
    {
        static readonly HashSet<string> _BlockElements = new HashSet<string>
        {
            "address", "article", "aside", "blockquote", "dd", "div", "dl", "dt", "footer", "h1", "h2", "h3", "h4", "h5", "h6",
            "header", "hr", "li", "ol", "p", "pre", "section", "table", "tr", "ul"
        };

        /// <summary>The text of the HTML, through HtmlAgilityPack: each block element's text on its own line.</summary>
        public static string ConvertToText(string html)
        {
            var document = new HtmlAgilityPack.HtmlDocument();
            document.LoadHtml(html);
            var text = new StringBuilder();
            AppendText(document.DocumentNode, text);
            return text.ToString();
        }

        static void AppendText(HtmlAgilityPack.HtmlNode node, StringBuilder text)
        {
            if (node.NodeType == HtmlAgilityPack.HtmlNodeType.Text)
            {
                // Runs of white space count as one space, and none at the start of a line.
                var value = Regex.Replace(WebUtility.HtmlDecode(node.InnerText), "[ \t\r\n\f]+", " ");
                text.Append(AtLineStart(text) ? value.TrimStart(' ') : value);
                return;
            }
            if (node.Name == "br")
            {
                EndLine(text, true);
                return;
            }
            bool block = _BlockElements.Contains(node.Name);
            if (block) EndLine(text, false);
            foreach (var child in node.ChildNodes) AppendText(child, text);
            if (block) EndLine(text, false);
        }

        /// <summary>Ends the current line without its trailing space; a block does not end a line that is still empty.</summary>
        static void EndLine(StringBuilder text, bool evenIfEmpty)
        {
            while (text.Length > 0 && text[text.Length - 1] == ' ') text.Length--;
            if (evenIfEmpty || !AtLineStart(text)) text.Append("\r\n");
        }

        static bool AtLineStart(StringBuilder text)
        {
            return text.Length == 0 || text[text.Length - 1] == '\n';
        }
    }
}
